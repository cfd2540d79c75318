// Serializable data classes: the Inspector data of dmGameDataManager, Player and GameManager.
using System;
using UnityEngine;

namespace TanksMP
{
    /// <summary>
    /// Per-character stats. dmCharacterManager.UpdateCharacter uses weaponIndex to choose the
    /// weapon slot, reading currentSelected[1 + weaponIndex] when no weapon is given.
    /// </summary>
    [Serializable]
    public class CharacterDatas
    {
        public float damage;
        public float moveSpeed;
        public int maxHealth;
        public float attackRange;
        public float visionRange;
        public byte weaponIndex;     // index of dmGameDataManager.weapons (dmWeaponKind)
        public string[] skillName;   // SkillDatas.name of each skill
    }

    // 스킬 정의 (에셋)
    [Serializable]
    public class SkillDatas
    {
        /// <summary>
        /// The key that CharacterDatas.skillName entries refer to.
        /// </summary>
        public string name;
        public string funcName;      // Player 의 메서드 이름
        public float cooltime;
        public float duration;
        public AudioClip sound;
        public GameObject particle;
        public Sprite buttonIconIdle;
    }

    // 플레이어가 가진 스킬의 실행 상태
    [Serializable]
    public class SkillData
    {
        public float cooltime;
        public float nextFire;
        public float skillDuration;
        public string skillFuncName;
        public AudioClip audio_skill;
        public GameObject particle_skill;
        public bool isTurnOn;
    }

    /// <summary>
    /// One weapon's stats. Entries sit in dmGameDataManager.weapons at the index given by
    /// dmWeaponKind, from Rifle at 0 to MachineGun at 4.
    /// </summary>
    [Serializable]
    public class WeaponDatas
    {
        public float damage;
        public float cooltime;
        public int maxAmmo;
        public float reloadSpeed;
        public float walkSpread;
        public float runSpread;
        public float spreadPerShotRate;
        public float spreadRecoveryRate;
        public float maxSpreadRangeWhileShot;
        public AudioClip shotSound;
        public AudioClip reloadSound;
        public AudioClip reloadStartSound;
        public AudioClip reloadMiddleSound;
        public AudioClip reloadEndSound;
    }

    /// <summary>
    /// Wraps the array in a serializable class, because Unity's serializer does not handle nested
    /// arrays directly, so a list of weapon lists needs this wrapper.
    /// </summary>
    [Serializable]
    public class WeaponLists
    {
        public WeaponDatas[] weapon;
    }

    [Serializable]
    public class ParticleEffects
    {
        public GameObject healingMissileHitToAlias;
        public GameObject healingDummyMissile;   // carries a dmDummyProjectile
    }

    [Serializable]
    public class SoundEffects { }

    [Serializable]
    public class AudioResources
    {
        public AudioClip SwitchAutoModeButtonPushed;
        public AudioClip ZombieAttack;
        public AudioClip ZombieDead;
    }

    [Serializable]
    public class ParticleResources { }
}
