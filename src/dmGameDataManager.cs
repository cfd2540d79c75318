using UnityEngine;
using UnityEngine.SceneManagement;
using TanksMP;

/// <summary>
/// Scene-wide holder of the character, zombie, skill, weapon, sound and particle tables. The first
/// instance to wake keeps the static slot.
/// </summary>
public class dmGameDataManager : MonoBehaviour {
    public static dmGameDataManager instance;
    /**
    * all character data.
    **/
    public CharacterDatas[] characterList;
    public CharacterDatas[] zombieList;

    public SkillDatas[] skills;
    public WeaponLists[] weapons;
    public SoundEffects sounds;
    public ParticleEffects particles;

    /**
    * 시작시 앱이 유지되도록 불필요한 코드를 제거한다.
    **/
    void Awake() {
        // if in the main scene
        if (instance == null) {
            instance = this;
        }
        // se if one more exist in the main scene
        else if (instance != this) {
            // A later copy destroys its whole GameObject and returns, so instance always points at
            // the first one.
            Destroy(this.gameObject);
            return;
        }
    }

    /**
    * 현재 플레이어의 캐릭터 번호와 현재 플레이어가 좀비인지 아닌지로 char data를 구한다.
    **/
    public CharacterDatas GetCharWithCurrCharAndIsZombie(int currChar, bool isZombie) {
        if (isZombie) {
            // Every zombie uses zombieList[0] and ignores currChar. Otherwise currChar must be a
            // valid index into characterList.
            return zombieList[0];
        }

        return characterList[currChar];
    }

    /**
    * skillName으로 스킬 정보를 리턴한다.
    * skillName과 같은 이름의 스킬이 없으면 default값 (0번째 스킬)을 리턴한다.
    **/
    public SkillDatas GetSkillWithSkillName(string str) {
        for (int i = 0; i < skills.Length; ++i) {
            if (skills[i].name == str) {
                return skills[i];
            }
        }
        Debug.LogWarning("찾는 스킬 이름이 없다.");
        // Names are compared exactly. An empty skills array throws here instead of returning a
        // default.
        return skills[0];
    }

    /**
    * 캐릭터가 현재 사용하고 있는 캐릭터 번호에 따라 무기 정보를 리턴한다.
    * 
    * character는 useWeaponIndex라는 변수를 통해 어떤 무기 묶음을 사용하는 지 찾을 수 있다.
    * 이렇게 한이유는 캐릭터들이 서로 무기 묶음을 공유하기 때문이다.
    * 즉 캐릭터가 달라도 무기들은 같을 수 있다.
    * 
    * 그다음 WeaponLists라는 배열에서 currentSelectedWeapon 변수로 어떤 무기인지 찾는다.
    * 
    * 
    * weaponLists를 보면 weaponIndex가 있는데 이의 의미는 다음과 같다.
    * 
    * 각 무기이름에 대한 index를 저장해놓은 class라고 생각하면 된다.
    * 
    * weaponIndex 중 m4a1이 있다고 가정하면,
    * gameDataManager에서 무기명m4a1을 찾으려 하면 
    * 이 weaponIndex의 의미에 대한 정보가 있기 때문에
    * 
    * m4a1이라고 짐작하고 쓰는게 아니라. 정확한 m4a1을 찾을수 있다.
    **/
    public WeaponDatas GetWeaponWithCharacterAndCurrSelection(CharacterDatas currChar, int currSelectedWeapon) {
        // The weaponIndex enum picks the shared weapon set, then currSelectedWeapon picks within
        // it. For example weaponIndex 2 with selection 1 reads weapons[2].weapon[1].
        return weapons[(int)currChar.weaponIndex].weapon[currSelectedWeapon];
    }

}
