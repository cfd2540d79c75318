using UnityEngine;

namespace TanksMP
{
    // 캐릭터 모델 표시 (로비와 플레이어 프리팹):
    // characters[i] = 캐릭터 i, zombie = 좀비 모델, 캐릭터의 자식 j = 무기 j,
    // 무기 아래 "ShotPosition", 캐릭터(와 좀비) 아래 "BodyRotatePosition"
    public class dmCharacterManager : MonoBehaviour
    {
        public GameObject[] characters;
        public GameObject zombie;

        // -1 이면 계정의 현재 선택 (currentSelected[0] = 캐릭터, [1 + 무기 종류] = 무기)
        public void UpdateCharacter(int character, int weapon, bool isZombie)
        {
            dmAccountDataManager acc = dmAccountDataManager.instance;
            if (character < 0) character = acc.currentSelected[0];
            if (weapon < 0) weapon = acc.currentSelected[1 + dmGameDataManager.instance.characterList[character].weaponIndex];
            GameObject cur = GetCurrCharacter(character, isZombie);
            for (int i = 0; i < characters.Length; i++)
            {
                characters[i].SetActive(characters[i] == cur);
            }
            zombie.SetActive(isZombie);
            Animator ani = GetComponentInParent<Animator>();   // the avatar's animator plays the shown model's clips
            if (ani != null) ani.SetBool("isZombie", isZombie);
            if (isZombie) return;
            for (int i = 0; i < cur.transform.childCount; i++)
            {
                Transform w = cur.transform.GetChild(i);
                if (w.name != "BodyRotatePosition") w.gameObject.SetActive(i == weapon);
            }
        }

        public GameObject GetCurrCharacter(int character, bool isZombie)
        {
            return isZombie ? zombie : characters[character];
        }

        // 좀비는 무기가 없어 모델 자신에서 쏜다
        public Transform GetShotPosition(int character, int weapon, bool isZombie)
        {
            Transform c = GetCurrCharacter(character, isZombie).transform;
            if (isZombie) return c;
            return c.GetChild(weapon).Find("ShotPosition");
        }

        public Transform GetBodyRotatePosition(int character, int weapon, bool isZombie)
        {
            return GetCurrCharacter(character, isZombie).transform.Find("BodyRotatePosition");
        }
    }
}
