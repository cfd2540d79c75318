using UnityEngine;

namespace TanksMP
{
    // 캐릭터 모델 표시 (로비와 플레이어 프리팹):
    // characters[i] = 캐릭터 i (비어 있으면 자식 순서, "Zombie" 자식은 좀비), 캐릭터의 자식 j = 무기 j,
    // 무기 아래 "ShotPosition", 캐릭터 아래 "BodyRotatePosition" (없으면 그 오브젝트 자신)
    public class dmCharacterManager : MonoBehaviour
    {
        public GameObject[] characters;
        public GameObject zombie;

        void Collect()
        {
            if (characters != null && characters.Length > 0) return;
            System.Collections.Generic.List<GameObject> list = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < transform.childCount; i++)
            {
                GameObject c = transform.GetChild(i).gameObject;
                if (c.name == "Zombie") zombie = c; else list.Add(c);
            }
            characters = list.ToArray();
        }

        // -1 이면 계정의 현재 선택 (currentSelected[0] = 캐릭터, [1 + 무기 종류] = 무기)
        public void UpdateCharacter(int character, int weapon, bool isZombie)
        {
            Collect();
            if (character < 0) character = SelectedCharacter();
            if (weapon < 0) weapon = SelectedWeapon(character);
            GameObject cur = GetCurrCharacter(character, isZombie);
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i] != null) characters[i].SetActive(characters[i] == cur);
            }
            if (zombie != null) zombie.SetActive(zombie == cur);
            Animator ani = GetComponentInParent<Animator>();   // the avatar's animator plays the shown model's clips
            if (ani != null) ani.SetBool("isZombie", isZombie);
            if (cur == null || isZombie) return;
            for (int i = 0; i < cur.transform.childCount; i++)
            {
                Transform w = cur.transform.GetChild(i);
                if (w.name != "BodyRotatePosition") w.gameObject.SetActive(i == weapon);
            }
        }

        int SelectedCharacter()
        {
            dmAccountDataManager acc = dmAccountDataManager.instance;
            return acc != null ? (int)acc.currentSelected[0] : 0;
        }

        int SelectedWeapon(int character)
        {
            dmAccountDataManager acc = dmAccountDataManager.instance;
            dmGameDataManager data = dmGameDataManager.instance;
            if (acc == null || data == null || character >= data.characterList.Length) return 0;
            int slot = 1 + data.characterList[character].weaponIndex;
            return slot < acc.currentSelected.Length ? (int)acc.currentSelected[slot] : 0;
        }

        public GameObject GetCurrCharacter(int character, bool isZombie)
        {
            Collect();
            if (isZombie) return zombie;
            if (characters.Length == 0) return null;
            return characters[Mathf.Clamp(character, 0, characters.Length - 1)];
        }

        public Transform GetShotPosition(int character, int weapon, bool isZombie)
        {
            GameObject c = GetCurrCharacter(character, isZombie);
            Transform w = c.transform;
            if (!isZombie && weapon >= 0 && weapon < c.transform.childCount) w = c.transform.GetChild(weapon);
            return Find(w, "ShotPosition") ?? w;
        }

        public Transform GetBodyRotatePosition(int character, int weapon, bool isZombie)
        {
            GameObject c = GetCurrCharacter(character, isZombie);
            return Find(c.transform, "BodyRotatePosition") ?? c.transform;
        }

        static Transform Find(Transform t, string name)
        {
            if (t.name == name) return t;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform r = Find(t.GetChild(i), name);
                if (r != null) return r;
            }
            return null;
        }
    }
}
