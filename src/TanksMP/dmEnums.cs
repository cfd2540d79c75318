// Game modes and states, kinds, layers and event codes (values in the orders the code relies on).
namespace TanksMP
{
    // create-room dropdown order
    public enum GameMode
    {
        TeamDeathmatch = 0,
        Zombie = 1,
        ZombieSurvival = 2
    }

    // room property "GameState", in flow order
    public enum GameStateForMaster { WaitForGameStartCondition, SayGameStart, Playing, GameResult, GameOver }

    // zombie survival wave state (room property "zsState", int 0..3)
    public enum ZSState { showWaveText = 0, zombieSpawn = 1, waitForClear = 2, restTime = 3 }

    public enum GameUIState { InGame }

    public enum AIState { alive, dead }

    // Dead = 0: charState 0 means dead
    public enum CharacterLifeState { Dead = 0, Alived = 1 }

    public enum dmColor { red, blue }

    // values = indexes of dmGameDataManager.weapons
    public enum dmWeaponKind { Rifle = 0, Pistol = 1, Sniper = 2, SubMachineGun = 3, MachineGun = 4 }

    // Unity layer numbers of the shield layers: team 0's and team 1's own layers, which Player.ShootRayCast lets that team's shots pass
    public enum Layer { shieldRed = 17, shieldBlue = 18 }

    public enum MissileType { normal, HealingMissile, energyBall, laser, ironCannon }

    // Photon event codes (< 200)
    public enum RaiseEventCode : byte { PlayerEnterOrExitEvent = 1, ResetZombieModeRound = 2, ChangeSomeOneToZombie = 3 }

    public enum ShakePattern { Horizontal, Vertical, Sphere }

    public enum SoundEffect { buttonSound1, waveStartSound, wave5Clear }

    // lobby windows (UIMain.ChangeWindow)
    public enum Windows { Intro, Login, Main, FindRoom, CreateRoom, Shop, Setting }
}
