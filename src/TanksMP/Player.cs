/*
 * Drives one networked character in a Photon PUN match. The owning client reads the on-screen
 * joysticks, moves the Rigidbody, aims the turret and fires. Remote copies only smooth toward the
 * turret yaw received in OnPhotonSerializeView. Hits are resolved on the shooter's client by
 * raycast and written to the victim's health through PlayerExtensions player properties. A lethal
 * hit broadcasts kill messages and RpcRespawn, which runs the death coroutine on every client and
 * ends with the RespawnCharacter RPC. Awake must call InitAllMyViewsOnlyOnce, which creates
 * skillData and ani, before ResetCharValues loads stats, weapon and skills for the current
 * character and zombie flag.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;
using PigeonCoopToolkit.AllTheTags;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TanksMP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TanksMP
{
    /// <summary>
    /// Inherits PunBehaviour for photonView and the Photon callbacks, and implements RevealerScript
    /// so the fog-of-war system can work with this object's Revealer in the zombie modes.
    /// </summary>
    public class Player : Photon.PunBehaviour, RevealerScript
    {
        /// <summary>
        /// Index of the skill joystick currently held, or -1 when none. SetSkillDirection sets and
        /// clears it, and LateUpdate uses it to aim skillTurret and show turretArrow.
        /// </summary>
        public int readySkillNum = -1;
        [HideInInspector]
        public float VisionRange = 9f;
        [HideInInspector]
        public float UpVision = 0.2f;
        /// <summary>
        /// Time.time deadline for the slow effect. SpeedDown moves it 0.5 s ahead, and Move uses a
        /// 0.6 speed multiplier until Time.time passes it.
        /// </summary>
        private float speedDownUntil = float.NegativeInfinity;
        /// <summary>
        /// Time.time deadline for damage immunity. Every damage entry point returns early while
        /// Time.time is below it, ResetCharValues sets it 3 s ahead, and invincibleEffect blinks
        /// the model until it passes.
        /// </summary>
        public ObscuredFloat invincibleTime = float.NegativeInfinity;
        /// <summary>
        /// Last turret rotation received from the owner. LateUpdate on remote copies lerps the
        /// turret toward it each frame.
        /// </summary>
        private Quaternion changedAngle;
        private bool isThroughShield = false;
        /// <summary>
        /// Duration handed to VibrationManager.Vibrate when a local shot hits a player or an AI and
        /// haptics are enabled.
        /// </summary>
        public int vibrationDuration;

        [HideInInspector]
        public Revealer _Revealer;
        [HideInInspector]
        public int Faction;

        [HideInInspector]
        public float TurnOffDelay;

        public GameObject HideObject;
        /// <summary>
        /// True while the object is out of the shown faction's sight and waiting for TurnOffDelay
        /// to run out. StartTime records when that wait began.
        /// </summary>
        private bool Hide;
        private float StartTime;

        public Text DebugLabel;
        public string[] debugStrings;
        public Text label;
        /// <summary>
        /// Its value is health divided by maxHealth, set in OnHealthChange. The whole slider is
        /// hidden while the character is dead.
        /// </summary>
        public dmSlider healthSlider;

        public bool hitSoundEnabled = true;

        public AudioClip shotSound;
        public AudioClip explosionClip;
        public AudioClip reloadSound;
        public AudioClip[] effectSound;

        public GameObject[] effectParticle;

        /// <summary>
        /// Index 3 is used both as the hit-impact effect and as the zombie swing effect, so the
        /// array needs at least four entries.
        /// </summary>
        public GameObject[] shotFX;
        public GameObject explosionFX;

        public Transform turret;
        public Transform shotPos;
        public GameObject[] bullets;
        /// <summary>
        /// Their materials receive the see-through colour and the outline width set by
        /// SetPlayerComponentsColor and SetOutlineEnable.
        /// </summary>
        public SkinnedMeshRenderer[] characterRenderers;

        public AudioClip[] footStep;

        public AudioClip reloadStartSound;
        public AudioClip reloadMiddleSound;
        public AudioClip reloadEndSound;

        /// <summary>
        /// Hidden on death and toggled together with the model during the invincibility blink.
        /// </summary>
        public GameObject blobShadow;

        public float firstShotDelay = 0;
        public int maximumWaitForSecond = 2;

        public GameObject[] projectiles;
        /// <summary>
        /// Volume is 0.3 for the owning client and 0.8 for others. It is only enabled for zombies
        /// in Zombie mode.
        /// </summary>
        public AudioSource zombieBreath;

        /// <summary>
        /// Source of the spread values, shot and reload sounds, damage, cooldown and magazine size.
        /// LoadCurrCharacterValues sets it from the current character's weapon kind and the
        /// player's chosen variant.
        /// </summary>
        public WeaponDatas currWeapon;
        /// <summary>
        /// Victims this player has hit recently, each with an expiry 10 s after the latest hit.
        /// When a victim's RpcRespawn runs, the local player checks this list to award an assist.
        /// </summary>
        public List<AssistGuy> assistList = new List<AssistGuy>();
        /// <summary>
        /// Spread in degrees of random yaw. Shots and movement raise it, _AttackRoutine lowers it
        /// every tick, and ShootRayCast picks an offset within plus or minus half of it.
        /// </summary>
        public ObscuredFloat currSpread = 0;
        public float reloadSpeed;
        public Transform rotatePoint;
        public MeshRenderer turretArrow;
        public Canvas targetCanvas;
        public Transform skillTurret;
        public Image crossHairImage;

        /// <summary>
        /// Speed multiplier that Move recomputes each call from speedDownUntil: 0.6 while slowed,
        /// otherwise 1.
        /// </summary>
        public ObscuredFloat speedSlowDownRate = 1;

        public bool isWalk = false;
        public CharacterLifeState charState = CharacterLifeState.Alived;
        /// <summary>
        /// While Time.time is below this, TakeDamageByRaycast and TakeDamageFromAI halve the
        /// damage. Projectile damage through TakeDamage is not halved.
        /// </summary>
        public float armoredUntil = float.NegativeInfinity;
        /// <summary>
        /// Enabled for a single 0.1 s window by ZombieAttack.
        /// </summary>
        public BoxCollider colliderForZombieAttack;
        /// <summary>
        /// Deactivated on every copy this client does not own, in InitAllMyViewsOnlyOnce.
        /// </summary>
        public GameObject[] targetObjectForOwner;
        public dmCharacterManager characterManager;


        [HideInInspector]
        public ObscuredFloat attackRange;
        [HideInInspector]
        public ObscuredFloat visionRange;
        [HideInInspector]
        public ObscuredInt maxHealth;
        [HideInInspector]
        public ObscuredFloat moveSpeed;

        /// <summary>
        /// InitAllMyViewsOnlyOnce replaces it with three fresh entries. Each entry holds a cooldown
        /// deadline, a duration and the name of the Skill_ method that UseSkill invokes.
        /// </summary>
        public SkillData[] skillData;

        [HideInInspector]
        public ObscuredInt gage;

        [HideInInspector]
        public GameObject killedBy;
        [HideInInspector]
        public FollowTarget camFollow;
        [HideInInspector]
        public Animator ani;

        /// <summary>
        /// Seconds between shots. ChangeFireRate clamps it to at least 0.01 and derives the attack
        /// animation speed from it.
        /// </summary>
        public ObscuredFloat cooltime;
        /// <summary>
        /// Time.time after which the next shot may be fired.
        /// </summary>
        public ObscuredFloat nextFire;
        public Text ammoText;
        public GameObject[] ShotParticles;
        public ObscuredFloat damage;
        public ObscuredInt maxAmmo;
        /// <summary>
        /// Rounds left in the magazine. _fire decrements it, and ReloadComplete refills it to
        /// maxAmmo.
        /// </summary>
        public ObscuredInt ammo;

        /// <summary>
        /// Multiplier used by the run and dash skills, which set it to 1.7 for the skill duration
        /// and then back to 1.
        /// </summary>
        private ObscuredFloat extraMoveSpeed = 1;
        /// <summary>
        /// True from touch start to touch up on the move joystick. LateUpdate calls Move only while
        /// it is set.
        /// </summary>
        private bool isMoving = false;
        public bool isAttackBtnPressed = false;

        /// <summary>
        /// Cleared while the ultimate and mine animations play so that Move returns early.
        /// </summary>
        private bool isMovable = true;
        /// <summary>
        /// Targets refreshed every 0.1 s by _GetTargetRoutine. The player target goes in
        /// lastTarget, and in ZombieSurvival the AI zombie target goes in lastEnemyTarget.
        /// </summary>
        private Transform lastTarget;
        private Transform lastEnemyTarget;


        private int updateFrame = 5;
        private int ultimateSkillCount = 0;
        /// <summary>
        /// When nonzero, the next ShootRayCast adds half of damage again and then resets it to 0.
        /// Skill_PowerShot sets it.
        /// </summary>
        private int ultimateSkillDamage = 0;
        /// <summary>
        /// While true, each _fire call sends a second projectile 0.1 s after the first.
        /// </summary>
        private bool isDoubleAttack = false;

        private List<Player> targetPlayers;
        private Rigidbody rb;
        private int frame;

        /// <summary>
        /// 멀티팀으로 나누고, 팀 컬러를 변경하여, 1팀과 2팀이 하는 설정을 할 때 사용
        /// </summary>
        /// <param name="isAllianceToThisClient"> 내 캐릭터라면, 파란색으로 표시하기 위해서 </param>
        public void SetPlayerComponentsColor(bool isAllianceToThisClient)
        {
            // The bar colour is team blue for allies and red otherwise. The see-through colour
            // depends on the room mode and is applied per renderer material.
            Color meshRendCol, nameCol;

            if (isAllianceToThisClient)
            {
                meshRendCol = dmHexColors.GetColor(dmColor.blue);
                nameCol = Color.green;
            }
            else
            {
                meshRendCol = dmHexColors.GetColor(dmColor.red);
                nameCol = Color.green;
            }

            label.color = Color.white;
            healthSlider.barImage.color = meshRendCol;

            for (int n = 0; n < characterRenderers.Length; n++)
            {
                // Only team deathmatch gives the see-through silhouette a visible colour.
                if (GetMode() == GameMode.TeamDeathmatch)
                {
                    characterRenderers[n].material.SetColor("_SeeThroughColor", nameCol);
                }


                if (GetMode() == GameMode.Zombie)
                {
                    // The name slot index is team × 5 + order − 1. For example, team 1 with order
                    // 3 uses slot 7, which assumes five slots per team and orders starting at 1.
                    int team = PlayerExtensions.GetActualTeam(GetView());
                    int order = PlayerExtensions.GetOrder(GetView());

                    characterRenderers[n].material.SetColor("_SeeThroughColor", new Color(0, 0, 0, 0));//투명하게.. 

                    if (PlayerExtensions.GetIsZombie(GetView()))
                    {
                        // Zombies get a red name and humans a blue one.
                        GameManager.GetInstance().ui.name[(team * 5) + (order - 1)].color = Color.red;
                    }
                    else
                    {
                        GameManager.GetInstance().ui.name[(team * 5) + (order - 1)].color = Color.blue;
                    }
                }
            }

        }

        /// <summary>
        /// Waits 0.1 s before rebuilding the minimap. CmdResetMinimap starts it on every client
        /// after a zombie conversion.
        /// </summary>
        private IEnumerator<float> _MinimapReset()
        {
            yield return Timing.WaitForSeconds(0.1f);
            GameManager.GetInstance().ui.ResetMinimap();
        }

        /// <summary>
        /// Started by UseSkill. Every 0.01 s it shows the remaining cooldown of skill i on its
        /// button, and it ends by re-enabling the button once the deadline passes.
        /// </summary>
        private IEnumerator<float> _Cooltime(int i)
        {
            SkillJoystickController currSkillButton = GameManager.GetInstance().ui.skillJoystick[i];
            while (true)
            {

                if (skillData[i].nextFire > Time.time)
                {

                    if (currSkillButton.isOn)
                    {
                        currSkillButton.SetEnabled(false);
                    }

                    // Shows the remaining whole seconds plus one, truncated. For example, 2.3 s
                    // left gives (int)3.3 = 3, and 0.4 s left gives 1.
                    currSkillButton.cooltimeText.text = ((int)(skillData[i].nextFire - Time.time + 1)).ToString();
                }
                else
                {
                    if (!currSkillButton.isOn)
                    {
                        currSkillButton.SetEnabled(true);
                    }
                    currSkillButton.cooltimeText.text = string.Empty;
                    yield break;
                }


                yield return Timing.WaitForSeconds(0.01f);
            }
        }

        /// <summary>
        /// 좀비의 경우, 플레이어가 타겟이다. 일반 모드의 경우, 좀비가 타겟이다.
        /// </summary>
        /// <returns></returns>
        private IEnumerator<float> _GetTargetRoutine()
        {
            // Every 0.1 s while the attack button is held, picks the nearest valid target inside
            // attackRange. It compares squared distances, so no square root is taken.
            while (true)
            {
                if (isAttackBtnPressed)
                {
                    //생존 모드의 경우, 좀비만 공격 가능
                    if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.ZombieSurvival)
                    {
                        lastTarget = null;
                        ReadOnlyCollection<GameObject> allEnemies = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("ZombieAI");

                        // With no tagged objects at all, lastEnemyTarget keeps its previous value.
                        // It is only reassigned inside this branch.
                        if (allEnemies.Count > 0)
                        {
                            float dist = float.PositiveInfinity;
                            int nearestNum = -1;
                            for (int i = 0; i <= allEnemies.Count - 1; i++)
                            {
                                float tempDist = (allEnemies[i].transform.position - transform.position).sqrMagnitude;
                                // Squared comparison. For example, an attackRange of 10 accepts
                                // any squared distance below 100.
                                if (tempDist < (float)this.attackRange * this.attackRange)
                                {
                                    if (allEnemies[i].GetComponent<AIPathCustom>().aiState != AIState.dead)
                                    {
                                        if (dist > tempDist)
                                        {
                                            nearestNum = i;
                                            dist = tempDist;
                                        }
                                    }
                                }
                            }

                            if (nearestNum != -1)
                            {
                                lastEnemyTarget = allEnemies[nearestNum].transform;
                            }
                            else
                            {
                                lastEnemyTarget = null;
                            }
                        }
                    }

                    //일반 모드의 경우, 팀이 다르면 공격 가능
                    else
                    {
                        lastEnemyTarget = null;

                        // In every other mode, living players of another team are candidates.
                        // Comparing teams also excludes this player itself.
                        ReadOnlyCollection<GameObject> allEnemies = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("Player");

                        // As above, an empty tag list leaves lastTarget unchanged.
                        if (allEnemies.Count > 0)
                        {
                            float dist = float.PositiveInfinity;
                            int nearestNum = -1;
                            for (int i = 0; i <= allEnemies.Count - 1; i++)
                            {
                                float tempDist = (transform.position - allEnemies[i].transform.position).sqrMagnitude;
                                Player invoker = allEnemies[i].GetComponent<Player>();

                                if (tempDist < (float)this.attackRange * this.attackRange)
                                {
                                    if (PlayerExtensions.GetTeam(GetView()) != PlayerExtensions.GetTeam(invoker.GetView()))
                                    {
                                        if (invoker.charState != CharacterLifeState.Dead)
                                        {
                                            if (dist > tempDist)
                                            {
                                                nearestNum = i;
                                                dist = tempDist;
                                            }
                                        }
                                    }
                                }
                            }

                            if (nearestNum != -1)
                            {
                                lastTarget = allEnemies[nearestNum].transform;
                            }
                            else
                            {
                                lastTarget = null;
                            }
                        }
                    }

                }

                yield return Timing.WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Runs every 0.01 s on the owning client for the object's lifetime. It fires automatically
        /// when allowed and decays the spread that drives the crosshair size.
        /// </summary>
        private IEnumerator<float> _AttackRoutine()
        {
            while (true)
            {
                if (!PlayerExtensions.GetIsZombie(GetView()))
                {
                    if (!ani.GetBool("isReloading") && isAttackBtnPressed)
                    {
                        // Auto-fire needs layer 1 of the animator to be in FireReady, ammo left,
                        // the fire cooldown elapsed and ownership of this view.
                        if (ani.GetCurrentAnimatorStateInfo(1).IsName("FireReady") && ammo > 0 && Time.time > nextFire && photonView.isMine)
                        {
                            if (GameManager.GetInstance().isAutoFire )
                            {
                                // CancelWith(gameObject) stops the shot coroutine if this object
                                // is destroyed mid-shot.
                                Timing.RunCoroutine(_fire().CancelWith(gameObject));
                            }                           
                        }
                    }
                }
       

                // Spread decays by spreadRecoveryRate per tick. For example, a spread of 6 with a
                // rate of 0.5 reaches 0 after 12 ticks, about 0.12 s.
                currSpread -= currWeapon.spreadRecoveryRate;
                if (currSpread < 0)
                    currSpread = 0;

                float ratio = 0;
                // Guards against division by zero for weapons with no maximum spread. The
                // crosshair then stays at scale 1.
                if (currWeapon.maxSpreadRangeWhileShot != 0)
                    ratio = currSpread / currWeapon.maxSpreadRangeWhileShot;

                // Scale runs from 1 at zero spread to 2 at maxSpreadRangeWhileShot.
                crossHairImage.transform.localScale = new Vector3(1 + ratio, 1 + ratio, 1 + ratio);

                yield return Timing.WaitForSeconds(0.01f);
            }
        }


        /// <summary>
        /// Every second, drops assist entries whose 10 s window has expired. Pruning is skipped
        /// while dead, and iterating backwards keeps removal from skipping entries.
        /// </summary>
        private IEnumerator<float> _assistListControl()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(1.0f);

                if (charState == CharacterLifeState.Dead)
                {
                    continue;
                }

                for (int i = assistList.Count - 1; i >= 0; i--)
                {
                    if (assistList[i].expTime < Time.time)
                    {
                        Debug.Log("어시스트 제거");
                        assistList.Remove(assistList[i]);
                    }
                }
            }
        }

        #region Mine Division

        /// <summary>
        /// 리로딩이 완료되면, 모든 값을 성정해준다. 
        /// </summary>
        public void ReloadComplete()
        {
            // Kills the coroutine tagged "Reloading" so the middle reload sound cannot play after
            // the reload has finished, then refills ammo and clears the reloading animator flag.
            Timing.KillCoroutines("Reloading");
            ammoText.color = Color.white;
            ammo = maxAmmo;
            ani.SetBool("isReloading", false);
            RefreshAmmoText();
            if (!PlayerExtensions.GetIsZombie(GetView()))
            {
                AudioManager.Play3D(reloadEndSound, transform.position, 0.1f);
            }
        }

        /// <summary>
        /// 리로딩이 진행중에 있을 떄, 실행되지 않도록
        /// 리로딩 버튼을 누르면 실행된다. 
        /// </summary>
        public void DoReloading()
        {
            // Ignores the request while a reload is already running or when the magazine is full.
            if (ani.GetBool("isReloading"))
                return;

            if (ammo == maxAmmo)
                return;

            ammoText.color = Color.red;
            ani.SetBool("isReloading", true);
            // The "Reloading" tag lets ReloadComplete stop this coroutine early.
            Timing.RunCoroutine(_ReloadingSound().CancelWith(gameObject), "Reloading");
        }

        private IEnumerator<float> _ReloadingSound()
        {
            if (reloadStartSound)
            {
                AudioManager.Play3D(reloadStartSound, transform.position, 0.1f);
            }

            // The middle sound plays at 40% of reloadSpeed. For example, a 2.5 s reload plays it
            // after 1.0 s.
            yield return Timing.WaitForSeconds(reloadSpeed * 0.4f);

            if (reloadMiddleSound)
            {
                AudioManager.Play3D(reloadMiddleSound, transform.position, 0.1f);
            }
        }

        /// <summary>
        /// 무기별로 리로딩 애니메이션의 설정이 다른데, 
        /// 장전 시간 값만큼 애니메이션이 끝나도록 속도를 조정한다.
        /// </summary>
        /// <param name="v"></param>
        public void ChangeReloadSpeed(float v, int currChar)
        {
            // Sets the animator's reloadSpeed multiplier so the reload clip lasts reloadSpeed
            // seconds. The clip length is 3.33 s for characters 0, 2, 3 and 4, 2.72 s for
            // character 1, and 1 s for any other index. For example, 3.33 / 2.5 = 1.332.
            reloadSpeed = v;
            float defaultReloadSpeed = 1;//Reload Animation에 걸린 시간

            if (currChar == 0)//It is possible to find value with weaponType
            {
                defaultReloadSpeed = 3.33f;
            }

            if (currChar == 1)
            {
                defaultReloadSpeed = 2.72f;
            }

            if (currChar == 2)
            {
                defaultReloadSpeed = 3.33f;
            }
            if (currChar == 3)
            {
                defaultReloadSpeed = 3.33f;
            }
            if (currChar == 4)
            {
                defaultReloadSpeed = 3.33f;
            }

            // A reloadSpeed of 0 leaves the previous animator multiplier in place.
            if (reloadSpeed != 0)
            {
                float value = defaultReloadSpeed / reloadSpeed;
                ani.SetFloat("reloadSpeed", value);
            }
        }

        /// <summary>
        /// 무기 별로, 연사력이 다른데, 
        /// 이것을 적용한다.
        /// </summary>
        /// <param name="v"></param>
        public void ChangeFireRate(float v, int currChar)
        {
            // Stores the shot cooldown and sets the animator attackSpeed multiplier to clip length
            // ÷ cooldown, floored at 1 so the attack clip is never slowed. The clip length is 0.33
            // s for characters 0 and 2, 0.5 s for character 1, and 1 s otherwise. For example,
            // 0.33 / 0.1 = 3.3, while 0.33 / 0.5 = 0.66 becomes 1.
            cooltime = v;
            if (cooltime < 0.01f) { cooltime = 0.01f; }
            float defaultFireSpeed = 1;//Attack Animation에 걸린 시간
            if (currChar == 0)
            {
                defaultFireSpeed = 0.33f;
            }

            if (currChar == 1)
            {
                defaultFireSpeed = 0.5f;
            }

            if (currChar == 2)
            {
                defaultFireSpeed = 0.33f;
            }

            if (cooltime != 0)
            {
                float value = defaultFireSpeed / cooltime;
                if (value < 1.0f)
                    value = 1.0f;

                ani.SetFloat("attackSpeed", value);
            }
        }

        /// <summary>
        /// A human shot spends one round and starts the cooldown. An empty magazine triggers a
        /// reload instead of a shot. Zombies have no ammo check and only start the cooldown.
        /// </summary>
        private IEnumerator<float> _fire()
        {
            if (!PlayerExtensions.GetIsZombie(GetView()))
            {
                if (ammo > 0)
                {
                    nextFire = Time.time + cooltime;
                    ammo--;
                    RefreshAmmoText();
                }
                else
                {
                    ammo = 0;
                    RefreshAmmoText();

                    DoReloading();
                    yield break;
                }
            }
            else
            {
                nextFire = Time.time + cooltime;
            }

            ShootProjectile(MissileType.normal);
            // The double-shot skill adds a second projectile 0.1 s later without spending another
            // round.
            if (isDoubleAttack)
            {
                yield return Timing.WaitForSeconds(0.1f);
                ShootProjectile(MissileType.normal);
            }

            yield return Timing.WaitForSeconds(0.1f);
            // After the shot, an emptied magazine starts reloading automatically.
            if (ammo <= 0)
            {
                DoReloading();
            }

        }

       
        /// <summary>
        /// Wires the UI joysticks to this player. It is called once, from InitLocalPlayerOnlyOnce
        /// on the owning client, and each call adds listeners rather than replacing them.
        /// </summary>
        private void SetControlListener()
        {
            //이동 버튼 설정
            GameManager.GetInstance().ui.moveJoystick.btn.onTouchStart.AddListener(() => MoveStart());
            GameManager.GetInstance().ui.moveJoystick.btn.onTouchUp.AddListener(() => MoveEnd());

            //스킬버튼 눌림 설정
            GameManager.GetInstance().ui.skillJoystick[0].btn.onTouchStart.AddListener(() => SetSkillDirection(0, true));
            GameManager.GetInstance().ui.skillJoystick[1].btn.onTouchStart.AddListener(() => SetSkillDirection(1, true));
            GameManager.GetInstance().ui.skillJoystick[2].btn.onTouchStart.AddListener(() => SetSkillDirection(2, true));

            //스킬버튼 안눌림 설정
            GameManager.GetInstance().ui.skillJoystick[0].btn.onTouchUp.AddListener(() => SetSkillDirection(0, false));
            GameManager.GetInstance().ui.skillJoystick[1].btn.onTouchUp.AddListener(() => SetSkillDirection(1, false));
            GameManager.GetInstance().ui.skillJoystick[2].btn.onTouchUp.AddListener(() => SetSkillDirection(2, false));

            //공격 버튼 눌림 설정
            GameManager.GetInstance().ui.attackJoystick.btn.onTouchStart.AddListener(() => SetIsAttackBtn(true));
            GameManager.GetInstance().ui.attackJoystick.btn.onTouchUp.AddListener(() => SetIsAttackBtn(false));
            // Touch up on the attack joystick also tries a manual shot. In auto-fire mode
            // FireForManualFire returns immediately.
            GameManager.GetInstance().ui.attackJoystick.btn.onTouchUp.AddListener(() => FireForManualFire());
        }
        
        /// <summary>
        /// Fires one shot per attack-button release in manual mode, using the same animator, ammo
        /// and cooldown gate as auto-fire. Ownership follows from the listener being added only on
        /// the owning client.
        /// </summary>
        public void FireForManualFire()
        {
            if (PlayerExtensions.GetIsZombie(GetView()))
            {
                return;
            }

            if (GameManager.GetInstance().isAutoFire)//수동모드가 아니라면, 안한다. 
            {
                return;
            }

            if (ani.GetCurrentAnimatorStateInfo(1).IsName("FireReady") && ammo > 0 && Time.time > nextFire)
            {
                Timing.RunCoroutine(_fire().CancelWith(gameObject));
            }
        }


        /// <summary>
        /// Pressing a skill joystick shows the cancel area and records which skill is being aimed.
        /// Releasing it uses the skill unless the finger was lifted over the cancel area, then
        /// clears the aim.
        /// </summary>
        public void SetSkillDirection(int i, bool b)
        {
            if (b)
            {
                if (!GameManager.GetInstance().ui.skillCancelImage.gameObject.activeInHierarchy)
                {
                    GameManager.GetInstance().ui.skillCancelImage.gameObject.SetActive(true);
                }

                readySkillNum = i;
            }
            else
            {
                if(!GameManager.GetInstance().ui.IsFingerPosToCancelImage(GameManager.GetInstance().ui.skillJoystick[i].btn.lastTouchUpPos))
                    UseSkill(i);

                readySkillNum = -1;
                GameManager.GetInstance().ui.skillCancelImage.gameObject.SetActive(false);
            }
        }
       
        #endregion

        /// <summary>
        /// Only the turret yaw is synced here, as a short in tenths of a degree. For example,
        /// 123.45° is sent as 1235 and read back as 123.5°. Yaw lies in 0–360, so the largest
        /// value, 3600, fits in a short.
        /// </summary>
        private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                short turretAngle = (short)Mathf.Round(turret.rotation.eulerAngles.y * 10.0f);
                stream.SendNext(turretAngle);
            }
            else
            {
                float angle = (short)stream.ReceiveNext() * 0.1f;
                changedAngle = Quaternion.Euler(0, angle, 0);
            }
        }

        /// <summary>
        /// 이벤트로 다른 사람의 이동 값을 적용시킨다.
        /// 꼭 이동 이벤트가 아니라 다른 이벤트에도 영향을 주게 된다.
        /// </summary>
        private void LateUpdate()
        {
            // Does nothing while the animator's isDead flag is set.
            if (ani.GetBool("isDead"))
                return;


            // Fixed angle offsets for the rotatePoint transform. Running in LateUpdate lets this
            // rotation override the pose the animator wrote this frame.
            float y = turret.rotation.eulerAngles.y -85;
            float localY = -110;

            if (!photonView.isMine)
            {
                // Remote copies ease toward the received yaw. At 60 fps the lerp factor is about
                // 0.33 per frame.
                turret.rotation = Quaternion.Lerp(turret.rotation, changedAngle, 20 * Time.deltaTime);
                rotatePoint.rotation = Quaternion.Euler(0, y, localY);
            }
            else
            {
                //Camera and crookedness, Arrow rotation
                if (readySkillNum != -1)
                {
                    float h = GameManager.GetInstance().ui.skillJoystick[readySkillNum].btn.Horizontal();
                    float v = GameManager.GetInstance().ui.skillJoystick[readySkillNum].btn.Vertical();
                    // Joystick direction is rotated by the camera yaw, so aiming is relative to
                    // the camera rather than to world axes.
                    skillTurret.rotation = Quaternion.LookRotation(new Vector3(h, 0, v))
                                    * Quaternion.Euler(0, camFollow.camTransform.eulerAngles.y, 0);
                    turretArrow.enabled = true;
                }
                else
                {
                    turretArrow.enabled = false;
                }

                //Move Player and rotate body              
                if (isMoving)
                {
                    // Movement runs here on the owning client, after the skill aim and before the
                    // turret aim.
                    Move();
                }
                
                //Attack Player Turret
                float h2 = GameManager.GetInstance().ui.attackJoystick.btn.Horizontal();
                float v2 = GameManager.GetInstance().ui.attackJoystick.btn.Vertical();
                // Any deflection of the attack joystick puts the animator in fire-ready.
                if (h2 != 0 || v2 != 0)
                {
                    ani.SetBool("isFireReady", true);

                    if (!PlayerExtensions.GetIsZombie(GetView()))
                    {
                        turret.rotation = Quaternion.LookRotation(new Vector3(h2, 0, v2))
                            * Quaternion.Euler(0, camFollow.camTransform.eulerAngles.y, 0);

                        // While reloading, the rotatePoint override is skipped so the reload
                        // animation's pose stands.
                        if (!ani.GetBool("isReloading"))
                        {
                            rotatePoint.rotation = Quaternion.Euler(0, y, localY);
                        }
                        targetCanvas.enabled = true;
                    }
                    else
                    {
                        // Zombies keep the turret aligned with the body and hide the target
                        // canvas.
                        turret.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
                        targetCanvas.enabled = false;
                    }
                }
                else
                {
                    ani.SetBool("isFireReady", false);
                    if (!PlayerExtensions.GetIsZombie(GetView()))
                    {
                        rotatePoint.rotation = Quaternion.Euler(0, y, localY);
                    }
                }

                //사격 취소시 터렛 이동
                if (ani.GetCurrentAnimatorStateInfo(1).IsName("Idle"))
                {
                    turret.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
                }
            }
        }

        private IEnumerator<float> startSetDirection()
        {
            yield return 0;
        }

        /// <summary>
        /// Applies an AI hit to this player. It returns early while invincible, when the room time
        /// is 0, or once the game state has reached GameResult. A death here adds a death but gives
        /// no kill credit.
        /// </summary>
        public void TakeDamageFromAI(int damage)
        {
            if (invincibleTime > Time.time)
            {
                return;
            }

            if (RoomExtensions.GetTime(PhotonNetwork.room) == 0)
            {
                return;
            }

            if (RoomExtensions.GetGameState(PhotonNetwork.room) >= GameStateForMaster.GameResult)
            {
                return;
            }

            float tempHealth = PlayerExtensions.GetHealth(GetView());
            // Armor halves the hit. For example, 20 damage becomes 10 while armoredUntil is in the
            // future.
            tempHealth -= (damage * (!(armoredUntil > Time.time) ? 1 : 0.5f));
            SpawnEffectToThisView();

            if (tempHealth <= 0)
            {
                PlayerExtensions.AddDeath(GetView(), 1);

                //죽음 처리
                charState = CharacterLifeState.Dead;
                photonView.RPC("RPC_AddDeathMsg", PhotonTargets.AllViaServer, (short)GetView().viewID);
                if (GameManager.GetInstance().IsGameOver())//죽엇다. 
                {
                    // The room is closed before the game-over RPC so no one joins a finished
                    // match.
                    PhotonNetwork.room.IsOpen = false;
                    NetworkManagerCustom.GetInstance().photonView.RPC("RpcGameOver_NMC", PhotonTargets.All);//죽은애가 있다. 
                }
                else
                {
                    //리스폰
                    PlayerExtensions.SetHealth(GetView(), 0);
                    photonView.RPC("RpcRespawn", PhotonTargets.All);
                }
            }
            else
            {
                PlayerExtensions.SetHealth(GetView(), tempHealth);
            }
        }

        /// <summary>
        /// RPC sent by TakeDamageByRaycast. It slows the target for 0.5 s on every client.
        /// </summary>
        [PunRPC]
        public void SpeedDown()
        {
            speedDownUntil = Time.time + 0.5f;
        }

        /// <summary>
        /// Removes only the first entry matching the victim, so the killer does not also collect an
        /// assist for the same victim.
        /// </summary>
        public void RemoveAssistGuyIfExist(int victimViewID)
        {
            for (int i = 0; i < assistList.Count; i++)
            {
                if (assistList[i].viewID == victimViewID)
                {
                    assistList.Remove(assistList[i]);
                    return;
                }
            }
        }


        /// <summary>
        /// Hitting the same victim again only pushes its expiry to 10 s from now, so each victim
        /// appears at most once.
        /// </summary>
        public void AddAssistGuy(int victimViewID)
        {
            for (int i = 0; i < assistList.Count; i++)
            {
                if (assistList[i].viewID == victimViewID)
                {
                    //이미 객체가 존재한다면, 갱신만 해준다. 
                    assistList[i].expTime = Time.time + 10.0f;
                    return;
                }
            }

            //존재하지 않는다면, 추가해준다. 
            assistList.Add(new AssistGuy(victimViewID, Time.time + 10.0f));
        }

        /// <summary>
        /// Called on the local player whenever any player's RpcRespawn runs. It adds one assist if
        /// the dead player's view ID is in this player's list.
        /// </summary>
        public void GiveAssistPointToEachLocalPlayerIfOwnThisViewID(int victimID)
        {
            Debug.Log("GiveAssistPointToEachLocalPlayerIfOwnThisViewID : victimID = " + victimID);

            for (int i = 0; i < assistList.Count; i++)
            {
                if (assistList[i].viewID == victimID)
                {
                    PlayerExtensions.AddAssist(GetView(), 1);
                    return;
                }
            }
        }


        /// <summary>
        /// Called on the victim's component by the shooter's client from ShootRayCast. It returns
        /// early before the game has started, while invincible, during the Zombie hide phase, or
        /// when the room time is 0.
        /// </summary>
        public void TakeDamageByRaycast(GameObject attacker, float _damage)
        {
            if (RoomExtensions.GetGameState(PhotonNetwork.room) <= GameStateForMaster.WaitForGameStartCondition)
                return;

            if (invincibleTime > Time.time)
                return;

            if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie && RoomExtensions.GetRoundTime(PhotonNetwork.room) == dmTimeCode.hideAndStopTime)
                return;


            if (RoomExtensions.GetTime(PhotonNetwork.room) == 0)
            {
                return;
            }

            float tempHealth = PlayerExtensions.GetHealth(GetView());
            // Armor halving applies here as in TakeDamageFromAI.
            tempHealth -= (_damage * (!(armoredUntil > Time.time) ? 1 : 0.5f));

            //For Assist
            if (tempHealth > 0)
            {
                Player invoker = attacker.GetComponent<Player>();
                invoker.AddAssistGuy(photonView.viewID);
            }

            //손상된 속도 
            if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie && PlayerExtensions.GetTeam(GetView()) == 1)
            {
                // In Zombie mode, every hit on a team 1 player slows it through the SpeedDown RPC.
                photonView.RPC("SpeedDown", PhotonTargets.AllViaServer);
            }

            if (tempHealth <= 0)
            {
                Player invoker = attacker.GetComponent<Player>();
                invoker.RemoveAssistGuyIfExist(photonView.viewID);

                charState = CharacterLifeState.Dead;
                // If the game is already over, the death is marked but no score is recorded.
                if (GameManager.GetInstance().IsGameOver())
                {
                    return;
                }

                Player invokerPlayer = attacker.GetComponent<Player>();

                //User Score
                PlayerExtensions.AddKill(invokerPlayer.GetView(), 1);
                // Kill and death counters are player properties on the attacker's and victim's
                // views.
                PlayerExtensions.AddDeath(GetView(), 1);

                //Add Kill Message
                photonView.RPC("RPC_AddKillMsg", PhotonTargets.AllViaServer, (short)invokerPlayer.GetView().viewID, (short)PlayerExtensions.GetTeam(invokerPlayer.GetView()), (short)GetView().viewID, (short)PlayerExtensions.GetTeam(GetView()));

                //Team Score
                int actualInvokerTeam = PlayerExtensions.GetTeam(invokerPlayer.GetView());
                // The team score goes to the attacker's team.
                RoomExtensions.AddScore(PhotonNetwork.room, actualInvokerTeam);

                // Checked again after scoring, because this kill may be the one that ends the
                // game.
                if (GameManager.GetInstance().IsGameOver())
                {
                    PhotonNetwork.room.IsOpen = false;
                    NetworkManagerCustom.GetInstance().photonView.RPC("RpcGameOver_NMC", PhotonTargets.All);
                }
                else
                {
                    //리스폰
                    PlayerExtensions.SetHealth(GetView(), 0);
                    photonView.RPC("RpcRespawn", PhotonTargets.All);
                }
            }
            else
            {
                PlayerExtensions.SetHealth(GetView(), tempHealth);
            }
        }

        /// <summary>
        /// Projectile damage path. It has the same start, invincibility, hide-phase and time guards
        /// as the raycast path, needs a live bullet with an owner, and does not apply armor
        /// halving.
        /// </summary>
        public void TakeDamage(dmProjectileBase bullet)
        {
            if (!bullet)
                return;

            if (bullet.owner == null)
                return;

            if (RoomExtensions.GetGameState(PhotonNetwork.room) <= GameStateForMaster.WaitForGameStartCondition)
                return;

            if (invincibleTime > Time.time)
                return;

            if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie && RoomExtensions.GetRoundTime(PhotonNetwork.room) == dmTimeCode.hideAndStopTime)
                return;

            if (RoomExtensions.GetTime(PhotonNetwork.room) == 0)
            {
                return;
            }

            int _health = PlayerExtensions.GetHealth(GetView());
            // The assist entry is added before the lethal check and removed again below if this
            // hit kills.
            bullet.owner.GetComponent<Player>().AddAssistGuy(photonView.viewID);

            _health -= bullet.damage;

            if (_health <= 0)
            {
                charState = CharacterLifeState.Dead;
                Player invoker = bullet.owner.GetComponent<Player>();
                invoker.RemoveAssistGuyIfExist(photonView.viewID);

                //User Score
                PlayerExtensions.AddKill(invoker.GetView(), 1);
                PlayerExtensions.AddDeath(GetView(), 1);

                //Add Kill Message
                photonView.RPC("RPC_AddKillMsg", PhotonTargets.AllViaServer, (short)invoker.GetView().viewID, (short)PlayerExtensions.GetTeam(invoker.GetView()), (short)GetView().viewID, (short)PlayerExtensions.GetTeam(GetView()));

                //Team Score
                int actualInvokerTeam = PlayerExtensions.GetTeam(invoker.GetView());
                RoomExtensions.AddScore(PhotonNetwork.room, actualInvokerTeam);

                if (GameManager.GetInstance().IsGameOver())
                {
                    PhotonNetwork.room.IsOpen = false;
                    NetworkManagerCustom.GetInstance().photonView.RPC("RpcGameOver_NMC", PhotonTargets.All);
                }
                else
                {
                    //리스폰
                    PlayerExtensions.SetHealth(GetView(), 0);
                    photonView.RPC("RpcRespawn", PhotonTargets.All);
                }
            }
            else
            {
                PlayerExtensions.SetHealth(GetView(), _health);
            }
        }

        /// <summary>
        /// Runs the skill only once its cooldown has passed, then sets the next deadline and
        /// invokes the Skill_ method named in skillData by name. That name must match a method of
        /// this class.
        /// </summary>
        private void UseSkill(int n)
        {
            if (Time.time > skillData[n].nextFire)
            {
                skillData[n].nextFire = Time.time + skillData[n].cooltime;

                // Slot 3 gets no cooldown display, since the UI wiring here only covers three
                // skill joysticks, indexes 0 to 2.
                if (n != 3)
                {
                    Timing.RunCoroutine(_Cooltime(n));
                }

                Invoke(skillData[n].skillFuncName, 0f);


                readySkillNum = -1;

            }

        }

        private void MoveStart()
        {
            isMoving = true;
        }

        /// <summary>
        /// Reads the move joystick. A squared magnitude below 0.3 walks at half speed and raises
        /// spread to the walk value. Otherwise it runs and raises spread to the run value. For
        /// example, input (0.5, 0.5) gives 0.5, which runs.
        /// </summary>
        private void Move()
        {
            if (ani.GetBool("isDead"))
            {
                return;
            }

            if (!isMovable)
                return;
            if (!isMoving)
                return;


            Vector2 inputValue;
            inputValue.x = GameManager.GetInstance().ui.moveJoystick.btn.Horizontal();
            inputValue.y = GameManager.GetInstance().ui.moveJoystick.btn.Vertical();

            if (inputValue.x * inputValue.x + inputValue.y * inputValue.y < 0.3f)
            {
                isWalk = true;
            }
            else
            {
                isWalk = false;
            }

            if (inputValue != Vector2.zero)
            {
                // The body turns to the joystick direction relative to the camera yaw, and
                // movement then follows transform.forward.
                transform.rotation = Quaternion.LookRotation(new Vector3(inputValue.x, 0, inputValue.y)) * Quaternion.Euler(0, camFollow.camTransform.eulerAngles.y, 0);

                if (!isWalk)
                {
                    ani.SetInteger("state", 1);

                    // Moving only raises spread to a floor, never lowers it. Decay happens in
                    // _AttackRoutine.
                    if (currSpread < currWeapon.runSpread)
                        currSpread = currWeapon.runSpread;

                }
                else
                {
                    ani.SetInteger("state", 2);


                    if (currSpread < currWeapon.walkSpread)
                        currSpread = currWeapon.walkSpread;
                }
            }

            if (speedDownUntil > Time.time)
            {
                speedSlowDownRate = 0.6f;
            }
            else
            {
                speedSlowDownRate = 1f;
            }

            // With a centred joystick, the body keeps its facing and does not move.
            if (inputValue.x == 0 && inputValue.y == 0)
            {
                return;
            }
            // Speed per second is moveSpeed × extraMoveSpeed × slow rate × walk factor. For
            // example, 5 × 1 × 0.6 × 0.5 = 1.5 units per second.
            Vector3 dir = transform.forward * moveSpeed * extraMoveSpeed * Time.deltaTime * speedSlowDownRate * (!isWalk ? 1 : 0.5f);

            // MovePosition moves the Rigidbody through the physics engine instead of teleporting
            // the transform.
            rb.MovePosition(rb.position + dir);

        }

        /// <summary>
        /// Moves the Rigidbody backward along its facing by dist per second, scaled by this frame's
        /// deltaTime.
        /// </summary>
        private void Pushed(float dist)
        {
            Vector3 dir = transform.forward * -dist * Time.deltaTime;
            rb.MovePosition(rb.position + dir);
        }


        /// <summary>
        /// Clears Rigidbody velocities so the character does not drift after the joystick is
        /// released, and returns the animator to idle.
        /// </summary>
        private void MoveEnd()
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            isMoving = false;
            ani.SetInteger("state", 0);
        }

        private void SetIsAttackBtn(bool b)
        {
            isAttackBtnPressed = b;
        }

        /// <summary>
        /// Animation event. Only the owning client starts the zombie swing, so the hit window opens
        /// once per attack.
        /// </summary>
        private void Ani_Fire_Event()
        {
            Debug.Log("Ani_Fire_Event");
            if (!photonView.isMine) return;

            Timing.RunCoroutine(ZombieAttack().CancelWith(gameObject));
        }

        /// <summary>
        /// Plays the swing sound on all clients, then keeps the attack collider enabled for 0.1 s.
        /// </summary>
        private IEnumerator<float> ZombieAttack()
        {
            photonView.RPC("RPC_ZA_Eff", PhotonTargets.AllViaServer);

            colliderForZombieAttack.enabled = true;

            yield return Timing.WaitForSeconds(0.1f);

            colliderForZombieAttack.enabled = false;
        }

        /// <summary>
        /// Trigger contact with a human player outside the hide phase credits this player with a
        /// kill, gives the other a death and converts it to a zombie.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            Player invoker = other.GetComponent<Player>();
            if (!invoker)
                return;

            if (!PlayerExtensions.GetIsZombie(invoker.GetView()))
            {

                if (RoomExtensions.GetRoundTime(PhotonNetwork.room) != dmTimeCode.hideAndStopTime)
                {
                    GetView().RPC("RPC_AddKillMsg", PhotonTargets.AllViaServer, (short)GetView().viewID, (short)PlayerExtensions.GetTeam(GetView()), (short)invoker.GetView().viewID, (short)PlayerExtensions.GetTeam(invoker.GetView()));
                    PlayerExtensions.AddDeath(invoker.GetView(), 1);

                    PlayerExtensions.AddKill(GetView(), 1);
                    invoker.ChangeThisPlayerToZombie(true);
                }
            }
        }

        private void Ani_FireEnd_Event()
        {
            if (!photonView.isMine) return;

        }

        private void setIsFireReady(bool b)
        {
            ani.SetBool("isFireReady", b);
        }

        /// <summary>
        /// 로컬 Player;
        /// </summary>
        public void ShootRayCast(MissileType type)
        {
            // Layer numbers used to build the raycast mask. Team deathmatch players sit on layer
            // 13 + actual team, matching the layer ResetCharValues assigns.
            int thisTeam = PlayerExtensions.GetTeam(GetView());
            int playerLayerAlliance = 12;
            int humanLayer = 8;
            int playerLayerDefault = 20;
            int playerLayerTeamBase = 13;



            int shieldLayer = 0;

            // Team 0 ignores the red shield layer and team 1 the blue one. For any other team,
            // shieldLayer stays 0 and bit 0 is the one excluded.
            if (thisTeam == 0)
            {
                shieldLayer = (int)Layer.shieldRed;

            }

            if (thisTeam == 1)
            {
                shieldLayer = (int)Layer.shieldBlue;
            }

            LayerMask mask = (LayerMask)0;

            if (type == MissileType.HealingMissile)
            {
                if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie || RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.ZombieSurvival)
                {
                    // Heal shots pass through the own shield and layers 12 and 20 in every mode
                    // shown.
                    mask = ~((1 << shieldLayer) | (1 << playerLayerAlliance) | (1 << playerLayerDefault));
                }
                else if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.TeamDeathmatch)
                {
                    mask = ~((1 << shieldLayer) | (1 << playerLayerAlliance) | (1 << playerLayerDefault));
                }
            }
            else
            {
                if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie || RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.ZombieSurvival)
                {
               
                    // In the zombie modes, damage shots also pass through the human layer 8.
                    mask = ~((1 << shieldLayer) | (1 << playerLayerAlliance) | (1 << playerLayerDefault) | (1 << humanLayer));
                }
                else if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.TeamDeathmatch)

                {
                    int actualTeam = PlayerExtensions.GetActualTeam(GetView());
                    int teamLayer = playerLayerTeamBase + actualTeam;
                    // In team deathmatch the own team's layer is excluded. For example, actual
                    // team 0 removes layer 13 and team 1 removes layer 14.
                    mask = ~((1 << shieldLayer) | (1 << playerLayerAlliance) | (1 << playerLayerDefault) | (1 << teamLayer));
                }
            }

            // The ray starts 1.7 units above the turret.
            Vector3 shotOrigin = turret.transform.position + new Vector3(0, 1.7f, 0);
            Debug.DrawLine(shotOrigin, shotOrigin + turret.transform.forward * 10, Color.green, 1f);
            // A uniform yaw offset within half the spread each way. For example, a spread of 4
            // gives −2° to +2°.
            float randomize = UnityEngine.Random.Range(-currSpread * 0.5f, currSpread * 0.5f);
           
            Vector3 shootingVectorWithRandSpread = Quaternion.AngleAxis(randomize, transform.up) * turret.forward;
            if (type == MissileType.HealingMissile)
            {
              // Heal shots follow the skill turret exactly, with no spread.
              shootingVectorWithRandSpread = skillTurret.forward;
            }

            Debug.DrawRay(shotOrigin, shootingVectorWithRandSpread * attackRange * 2, Color.green, 1f);
            RaycastHit hit;
          
            // The ray reaches twice attackRange.
            if (Physics.Raycast(shotOrigin, shootingVectorWithRandSpread, out hit, attackRange * 2, mask))
            {
                Player invoker = hit.collider.gameObject.GetComponent<Player>();
                AIPathCustom aiCharacter = hit.collider.gameObject.GetComponent<AIPathCustom>();

                if (invoker)
                {
                    if (type == MissileType.HealingMissile)
                    {
                        if (PlayerExtensions.GetTeam(invoker.GetView()) == PlayerExtensions.GetTeam(GetView()))
                        {
                            int _health = PlayerExtensions.GetHealth(invoker.GetView());
                            // A heal adds a flat 30 to a same-team player's health property.
                            _health += 30;
                            PlayerExtensions.SetHealth(invoker.GetView(), _health);
                        }
                    }
                    else
                    {
                        // Self, dead players and teammates take no damage from this shot.
                        if (!IsEffectiveForThisPlayer(invoker))
                        {
                            return;
                        }

                        invoker.killedBy = gameObject;
                        Debug.Log(ultimateSkillDamage);

                        // Power shot bonus. For example, damage 20 with ultimateSkillDamage set
                        // gives 20 + (int)10 = 30.
                        invoker.TakeDamageByRaycast(gameObject, damage + (ultimateSkillDamage == 0 ? 0 : ((int)(damage * (0.5f)))));
                        if (GameManager.GetInstance().isHaptic)
                        {
                            VibrationManager.Vibrate(vibrationDuration);
                        }

                        // A zombie shooter also converts the hit human outside the hide phase, in
                        // addition to the damage call above.
                        if (PlayerExtensions.GetIsZombie(GetView()) && RoomExtensions.GetRoundTime(PhotonNetwork.room) != dmTimeCode.hideAndStopTime)
                        {
                            invoker.SpawnEffectToThisView();
                            GetView().RPC("RPC_AddKillMsg", PhotonTargets.AllViaServer, (short)GetView().viewID, (short)PlayerExtensions.GetTeam(GetView()), (short)invoker.gameObject.GetPhotonView().viewID, (short)PlayerExtensions.GetTeam(invoker.GetView()));
                            invoker.ChangeThisPlayerToZombie(true);
                            PlayerExtensions.AddKill(GetView(), 1);
                            PlayerExtensions.AddDeath(invoker.GetView(), 1);
                        }
                    }
                }
                else if (aiCharacter && type != MissileType.HealingMissile)
                {
                    if (GameManager.GetInstance().isHaptic)
                    {
                        VibrationManager.Vibrate(vibrationDuration);
                    }

                    // AI targets are hit by the shooter's view ID and receive the same bonus
                    // damage.
                    aiCharacter.TakeDamageByRaycast(GetView().viewID, damage + (ultimateSkillDamage == 0 ? 0 : ((int)(damage * (0.5f)))));
                }
                if (!PlayerExtensions.GetIsZombie(GetView()))
                {
                    // Impact effects are sent to all clients only for human shooters.
                    photonView.RPC("HitEffect", PhotonTargets.All, type, hit.point);
                }

            }
            else
            {
                if (!PlayerExtensions.GetIsZombie(GetView()))
                {
                    // On a miss, the impact effect is placed at the far end of the ray.
                    photonView.RPC("HitEffect", PhotonTargets.All, type, transform.position + shootingVectorWithRandSpread * attackRange * 2);
                }
            }

            // The power-shot bonus applies to one raycast only.
            ultimateSkillDamage = 0;

        }
    
        protected void SpawnEffect()
        {
        }

        /// <summary>
        /// True only for another player who is alive and on a different team.
        /// </summary>
        protected bool IsEffectiveForThisPlayer(Player player)
        {
            if (player.gameObject == this.gameObject)
                return false;
            if (player.charState == CharacterLifeState.Dead)
                return false;
            if (PlayerExtensions.GetTeam(player.GetView()) == PlayerExtensions.GetTeam(GetView()))
                return false;

            return true;
        }

        /// <summary>
        /// Sends the muzzle position as x and z in tenths, so 12.34 is sent as 123 and read as
        /// 12.3. A short keeps this within about ±3276 units. The yaw is sent as whole degrees,
        /// truncated, and the RPC goes to all clients including this one.
        /// </summary>
        protected void ShootProjectile(MissileType type)
        {
            short[] vector = new short[2]
            {
                (short)(shotPos.position.x*10),
                (short)(shotPos.position.z*10)
            };

            if (type == MissileType.HealingMissile)
            {
                // Heal shots carry the skill turret's yaw. Other types carry the body's yaw.
                photonView.RPC("CmdShoot", PhotonTargets.All, vector, (short)skillTurret.rotation.eulerAngles.y, type, (int)damage);
            }
            else
            {
                photonView.RPC("CmdShoot", PhotonTargets.All, vector, (short)transform.rotation.eulerAngles.y, type, (int)damage);

            }
        }
        /// <summary>
        /// Runs on every client from CmdShoot. Heal shots show nothing here. Humans enable a random
        /// muzzle particle and play the weapon sound, while zombies spawn the swing effect.
        /// </summary>
        protected void RpcOnShot(MissileType type)
        {
            if (type == MissileType.HealingMissile)
            {
                return;
            }
            if (shotFX != null)
            {
                if (!PlayerExtensions.GetIsZombie(GetView()))
                {
                    ShotParticles[UnityEngine.Random.Range(0, ShotParticles.Length)].SetActive(true);

                    if (shotSound)
                    {
                        AudioManager.Play3D(shotSound, shotPos.position, 0.1f);
                    }
                }
                else
                {
                    PoolManager.Spawn(shotFX[3], shotPos.position, transform.rotation);
                    AudioManager.Play3D(GameManager.GetInstance().audioResources.ZombieAttack, shotPos.position, 0.1f);
                }
            }
        }



        /// <summary>
        /// The float cast avoids integer division. For example, 75 of 100 health fills the bar to
        /// 0.75.
        /// </summary>
        protected void OnHealthChange(int value)
        {
            healthSlider.slider.value = (float)value / (int)this.maxHealth;
        }



        /// <summary>
        /// 발소리를 재생한다. 
        /// </summary>
        public void FootStepSound()
        {
            int random = UnityEngine.Random.Range(0, footStep.Length);
            AudioManager.Play3D(footStep[random], transform.position, 0.1f);
        }

        public void CmdRespawn()
        {
            photonView.RPC("RpcRespawn", PhotonTargets.AllViaServer);
        }

        /// <summary>
        /// Owner-side reset. The camera goes back to the turret, and the player is placed at the
        /// spawn for the key "SpawnPositionForTeam" plus the team number, for example
        /// "SpawnPositionForTeam1", with velocities cleared and facing reset.
        /// </summary>
        public void ResetPosition()
        {
            camFollow.target = this.turret;
            transform.position = GameManager.GetInstance().GetSpawnPosition("SpawnPositionForTeam" + PlayerExtensions.GetTeam(GetView()));
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            this.transform.rotation = Quaternion.identity;
            isAttackBtnPressed = false;
        }


        /// <summary>
        /// Starts the owner's auto-fire, assist-pruning and target-search loops, each tied to this
        /// object's lifetime.
        /// </summary>
        private void activateCoroutineGroup()
        {
            Timing.RunCoroutine(_AttackRoutine().CancelWith(gameObject));
            Timing.RunCoroutine(_assistListControl().CancelWith(gameObject));
            Timing.RunCoroutine(_GetTargetRoutine().CancelWith(gameObject));
        }

        public PhotonView GetView()
        {
            return photonView;
        }

        public void SetCharacterStop()
        {
            ani.SetInteger("state", 0);
            isAttackBtnPressed = false;
        }

        /// <summary>
        /// Outline width 0 hides the outline and 1.5 shows it, on each character material.
        /// </summary>
        public void SetOutlineEnable(bool b)
        {
            if (!b)
            {
                for (int i = 0; i < characterRenderers.Length; i++)
                {
                    characterRenderers[i].material.SetFloat("_Outline", 0);
                }
            }
            else
            {
                for (int i = 0; i < characterRenderers.Length; i++)
                {
                    characterRenderers[i].material.SetFloat("_Outline", 1.5f);
                }
            }
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer player)
        {
        }

        /// <summary>
        /// Waits 0.1 s before the player-count event is raised.
        /// </summary>
        public override void OnPhotonPlayerDisconnected(PhotonPlayer player)
        {
            Invoke("PlayerDisconnectedEvent", 0.1f);
        }

        public void PlayerDisconnectedEvent()
        {
            // Only the master client raises the player-count event, so it is sent once per
            // disconnect.
            if (PhotonNetwork.isMasterClient)
            {
                PlayerNumberChangedEvent();
            }
        }

        /// <summary>
        /// Every Player instance receives this callback for any player's change. Each one reacts
        /// only to its own owner, pushing a dashboard update and refreshing its health bar.
        /// </summary>
        public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
        {
            PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
            if (player != photonView.owner)
            {
                return;
            }

            photonView.RPC("RPC_UpdateDashboard", PhotonTargets.AllViaServer, player);
            OnHealthChange(PlayerExtensions.GetHealth(player));
        }

        [PunRPC]
        private void SetViewFactionAndVisionRange(int _faction, float _visionRange)
        {
            // RPC target used by ResetCharValues in the zombie modes.
            ChangeFactionAndRange(_faction, _visionRange);
        }

        [PunRPC]
        private void CmdResetMinimap()
        {
            Timing.RunCoroutine(_MinimapReset().CancelWith(gameObject));
        }

        [PunRPC]
        public void RPC_AddDeathMsg(short victimID)
        {
            // The victim ID arrives as a short and is resolved back to a view on each client.
            string victimName = PlayerExtensions.GetName(PhotonView.Find(victimID));
            dmKillTextScript.instance.AddKillText("<color=red>X</color><color=blue> " + victimName + "</color>");
        }


        [PunRPC]
        public void RPC_AddKillMsg(short attackerID, short _attackerTeam, short victimID, short _victimTeam)
        {
            // Team 0 is shown in blue and team 1 in red. Any other team index, or a view that
            // cannot be found, logs an error and shows no message.
            string[] teamColors = { "<color=blue>", "<color=red>" };
            string colorEnd = "</color>";

            PhotonView attackerView = PhotonView.Find(attackerID);
            PhotonView victimView = PhotonView.Find(victimID);

            if (attackerView == null || victimView == null)
            {
                Debug.LogError("[DM] 공격자나 피해자의 뷰가 없다. :: RPC_AddKillMsg");
                return;
            }

            if (_attackerTeam < 0 || _attackerTeam >= teamColors.Length || _victimTeam < 0 || _victimTeam >= teamColors.Length)
            {
                Debug.LogError("[DM] 팀 인덱스의 범위가 벗어났다. :: RPC_AddKillMsg");
                return;
            }

            string attackerName = PlayerExtensions.GetName(attackerView);
            string victimName = PlayerExtensions.GetName(victimView);

            dmKillTextScript.instance.AddKillText(teamColors[_attackerTeam] + attackerName + colorEnd + "  =>  " + teamColors[_victimTeam] + victimName + colorEnd);
        }


        [PunRPC]
        public void showKillMessage(string a, string b)
        {
            GameManager.GetInstance().ui.showKillMessage(a, b);
        }

        [PunRPC]
        protected void RPC_UpdateDashboard(PhotonPlayer player)
        {
            GameManager.GetInstance().ui.OnTeamDataChanged(player);
        }

        [PunRPC]
        protected void RPC_Fx_Att(byte _currChar, byte _currSkill)
        {
            // Plays the skill's sound and spawns its particle parented to this player so it
            // follows the body. RPC_Fx below does the same without parenting.
            CharacterDatas currChar = dmGameDataManager.instance.GetCharWithCurrCharAndIsZombie(_currChar, PlayerExtensions.GetIsZombie(GetView()));

            // Rejects a skill index beyond the character's skill list.
            if (currChar.skillName.Length <= _currSkill)
            {
                Debug.LogError("[DM] _currskill의 범위가 벗어났다. = " + _currSkill);
                return;
            }

            SkillDatas currSkillData = dmGameDataManager.instance.GetSkillWithSkillName(currChar.skillName[_currSkill]);
            AudioClip soundClip = currSkillData.sound;
            GameObject particleClip = currSkillData.particle;

            if (soundClip)
            {
                AudioManager.Play3D(soundClip, GetView().transform.position, 0f);
            }

            if (particleClip)
            {
                GameObject particle = PoolManager.Spawn(particleClip, GetView().transform.position, Quaternion.Euler(90, 0, 0));
                particle.transform.parent = transform;
            }
        }

        [PunRPC]
        protected void RPC_ZA_Eff()
        {
            AudioManager.Play3D(GameManager.GetInstance().audioResources.ZombieAttack, transform.position, 0f);
        }

        [PunRPC]
        protected void RPC_Eff()
        {
            AudioManager.Play3D(effectSound[0], GetView().transform.position, 0f);
            PoolManager.Spawn(effectParticle[0], GetView().transform.position, Quaternion.Euler(90, 0, 0));
        }

        [PunRPC]
        protected void RPC_Fx(byte _currChar, byte _currSkill)
        {
            CharacterDatas currChar = dmGameDataManager.instance.GetCharWithCurrCharAndIsZombie(_currChar, PlayerExtensions.GetIsZombie(GetView()));

            if (currChar.skillName.Length <= _currSkill)
            {
                Debug.LogError("[DM] _currskill의 범위가 벗어났다. = " + _currSkill);
                return;
            }

            SkillDatas currSkillData = dmGameDataManager.instance.GetSkillWithSkillName(currChar.skillName[_currSkill]);
            AudioClip soundClip = currSkillData.sound;
            GameObject particleClip = currSkillData.particle;

            if (soundClip)
            {
                AudioManager.Play3D(soundClip, GetView().transform.position, 0f);
            }

            if (particleClip)
            {
                GameObject particle = PoolManager.Spawn(particleClip, GetView().transform.position, Quaternion.Euler(90, 0, 0));
            }
        }

        /// <summary>
        /// 원래는 서버에게 공격 RPC를 보내고, 서버는 NetworkManagerCustom.PhotonRPCReceiver.CmdShoot()로 리조트했어야 했지만 
        /// 로컬에서 하고있다. 
        /// </summary>
        /// <param name="type"></param>
        /// <param name="hitPos"></param>
        [PunRPC]
        protected void HitEffect(MissileType type, Vector3 hitPos)
        {
            // Heal hits spawn the heal impact and a dummy missile flying from 1.5 units above the
            // skill turret. Every other type spawns shotFX[3] at the hit point.
            if (type == MissileType.HealingMissile)
            {
                GameObject particle = PoolManager.Spawn(dmGameDataManager.instance.particles.healingMissileHitToAlias, hitPos, transform.rotation);
                SpawnDummyProjectileEffect(type, skillTurret.position + transform.up * 1.5f, hitPos);
            }
            else
            {
                GameObject particle = PoolManager.Spawn(shotFX[3], hitPos, transform.rotation);
            }
        }



        /// <summary>
        /// Only heal missiles have a travelling dummy effect, which flies from startPos to
        /// targetPos.
        /// </summary>
        void SpawnDummyProjectileEffect(MissileType type, Vector3 startPos, Vector3 targetPos)
        {
            if (type == MissileType.HealingMissile)
            {
                GameObject moveFx = PoolManager.Spawn(dmGameDataManager.instance.particles.healingDummyMissile, startPos, Quaternion.identity);
                dmDummyProjectile dp = moveFx.GetComponent<dmDummyProjectile>();
                dp.Activate(startPos, targetPos);
            }
        }

        private void LookAtSkillTurret()
        {
            transform.rotation = skillTurret.rotation;
        }

        /// <summary>
        /// Runs on every client for each shot. Only the owner raycasts and raises spread, while
        /// every client plays the shot effects.
        /// </summary>
        [PunRPC]
        protected void CmdShoot(short[] position, short angle, MissileType type, int damage)
        {
            Vector3 pos = Vector3.Lerp(shotPos.position, new Vector3(position[0] / 10f, shotPos.position.y, position[1] / 10f), 0.6f);
            // The owning human player's camera shakes on each non-heal shot.
            if (GetView().isMine && !PlayerExtensions.GetIsZombie(GetView()) && type != MissileType.HealingMissile)
            {
                camFollow.DoShake(ShakePattern.Sphere, 0.2f, 0.05f);
            }

            if (type == MissileType.normal)
            {
                if (GetView().isMine)
                {
                    ShootRayCast(type);

                    // Each shot raises spread, capped at the weapon maximum. For example, 2 + 1.5
                    // becomes 3.5, but 4 + 1.5 stops at a maximum of 5.
                    currSpread += currWeapon.spreadPerShotRate;
                    if (currWeapon.maxSpreadRangeWhileShot < currSpread)
                        currSpread = currWeapon.maxSpreadRangeWhileShot;
                }

                RpcOnShot(type);
            }

            if (type == MissileType.HealingMissile)
            {
                if (GetView().isMine)
                {
                    ShootRayCast(type);
                }
                RpcOnShot(type);
            }
        }


        /// <summary>
        /// Clears the power-shot bonus and the double-shot flag, for example after a respawn or a
        /// conversion.
        /// </summary>
        private void ResetSkillValues()
        {
            ultimateSkillCount = 0;
            ultimateSkillDamage = 0;
            isDoubleAttack = false;
        }

        [PunRPC]
        protected virtual void RpcRespawn()
        {
            Timing.RunCoroutine(_RpcRespawn().CancelWith(gameObject));
        }

        /// <summary>
        /// Releases every joystick so no held input survives into the death sequence.
        /// </summary>
        public void releaseAllJoystick()
        {
            GameManager.GetInstance().ui.moveJoystick.btn.ReleaseJoystick();
            GameManager.GetInstance().ui.attackJoystick.btn.ReleaseJoystick();
            GameManager.GetInstance().ui.skillJoystick[0].btn.ReleaseJoystick();
            GameManager.GetInstance().ui.skillJoystick[1].btn.ReleaseJoystick();
            GameManager.GetInstance().ui.skillJoystick[2].btn.ReleaseJoystick();
        }

        /// <summary>
        /// Death sequence on every client. The owning client then waits for the spawn routine and
        /// broadcasts RespawnCharacter.
        /// </summary>
        private IEnumerator<float> _RpcRespawn()
        {
            Debug.Log("Dead 처리?");
            charState = CharacterLifeState.Dead;
            ani.SetBool("isDead", true);
            ani.SetBool("isFireReady", false);

            // Whichever player is local checks whether it earned an assist on this death.
            if (GameManager.GetInstance().localPlayer != null)
            {
                GameManager.GetInstance().localPlayer.GiveAssistPointToEachLocalPlayerIfOwnThisViewID(this.photonView.viewID);
            }

            // The owner drops its assists, switches the camera to watching its team and clears all
            // pending input and skill aiming.
            if (photonView.isMine)
            {
                assistList.Clear();

                isMoving = false;
                camFollow.SetWatchMode(true);
                camFollow.SwitchWatchModeTarget(PlayerExtensions.GetTeam(GetView()));

                releaseAllJoystick();
                GameManager.GetInstance().ui.skillCancelImage.gameObject.SetActive(false);
                readySkillNum = -1;
                turretArrow.enabled = false;
                isAttackBtnPressed = false;
            }
            blobShadow.SetActive(false);
            GetComponent<BoxCollider>().enabled = false;
            healthSlider.gameObject.SetActive(false);

            // Only the owner removes its mines here, by a local call to the RPC method.
            if (photonView.isMine)
            {
                RPC_RemoveAllMineOfThisView();

            }

            if (killedBy == null)//AI객체에 의해서 죽었다면, killedBy == null이다.  
            {
                killedBy = gameObject;
            }

            if (explosionFX)
            {
                GameObject expl = PoolManager.Spawn(explosionFX, transform.position, transform.rotation);
                ParticleColor particleColor = expl.GetComponent<ParticleColor>();
                if (particleColor)
                {
                    // The explosion takes the dead player's team material colour.
                    particleColor.SetColor(GameManager.GetInstance().teams[PlayerExtensions.GetTeam(GetView())].material.color);
                }
            }

            if (!PlayerExtensions.GetIsZombie(GetView()))
            {
                AudioManager.Play3D(explosionClip, transform.position, 0f);
            }
            else
            {
                AudioManager.Play3D(GameManager.GetInstance().audioResources.ZombieDead, transform.position, 0f);
            }

            if (photonView.isMine)
            {
                GameManager.GetInstance().ui.MinimapEnable(false);
                GameManager.GetInstance().ui.setControllerVisible(false);

                int teamIndex = PlayerExtensions.GetTeam(GetView());

                if (GameManager.GetInstance().isFogMode)
                {
                    // In fog mode, team deathmatch switches the shown faction to the other team's
                    // index, while Zombie mode keeps the player's own index.
                    if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.TeamDeathmatch)
                    {
                        GameManager.GetInstance().ChangeShowFaction(teamIndex == 0 ? 1 : 0);
                    }

                    if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie)
                    {
                        GameManager.GetInstance().ChangeShowFaction(teamIndex == 0 ? 0 : 1);
                    }
                }

                camFollow.target = killedBy.transform;
                GameManager.GetInstance().DisplayDeath(false);

                // The coroutine waits here until GameManager's spawn routine has finished before
                // the respawn is broadcast.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(GameManager.GetInstance().SpawnRoutine()));

                photonView.RPC("RespawnCharacter", PhotonTargets.All);
            }
        }


        /// <summary>
        /// Runs on every client. ResetCharValues reloads stats and grants 3 s of invincibility, the
        /// blink starts, and the owner restores camera, UI, fog faction and spawn position before
        /// the character is marked alive.
        /// </summary>
        [PunRPC]
        public void RespawnCharacter()
        {
            killedBy = null;
            ResetCharValues();
            Timing.RunCoroutine(invincibleEffect().CancelWith(gameObject));
            if (photonView.isMine)
            {
                camFollow.SetWatchMode(false);
                GameManager.GetInstance().ui.setControllerVisible(true);
                GameManager.GetInstance().ui.MinimapEnable(true);
                int teamIndex = PlayerExtensions.GetTeam(GetView());

                if (GameManager.GetInstance().isFogMode)
                {
                    if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.TeamDeathmatch)
                    {
                        GameManager.GetInstance().ChangeShowFaction(teamIndex);
                    }

                    if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie)
                    {
                        int ThisCharFaction = !PlayerExtensions.GetIsZombie(GetView()) ? 0 : 1;
                        GameManager.GetInstance().ChangeShowFaction(ThisCharFaction);
                    }
                }

                ResetPosition();
            }
            charState = CharacterLifeState.Alived;
            ani.SetBool("isDead", false);
            GetComponent<BoxCollider>().enabled = true;
            healthSlider.gameObject.SetActive(true);
        }

        /// <summary>
        /// Toggles the current model and shadow every 0.1 s until invincibility ends, about 30
        /// toggles for 3 s, then leaves both visible.
        /// </summary>
        private IEnumerator<float> invincibleEffect()
        {
            Transform currCharacterTransform = characterManager.GetCurrCharacter(PlayerExtensions.GetCurrentCharacter(GetView()), PlayerExtensions.GetIsZombie(GetView())).transform;
            GameObject currCharacter = currCharacterTransform.gameObject;
            while (true)
            {
                bool state = !currCharacter.active;
                currCharacter.SetActive(state);
                blobShadow.SetActive(state);
                yield return Timing.WaitForSeconds(0.1f);


                if (invincibleTime < Time.time)
                    break;
            }
            currCharacter.SetActive(true);
            blobShadow.SetActive(true);

        }

        [PunRPC]
        protected void RpcGameOver(int teamIndex)
        {
            Debug.Log("RpcGameOver player");
            GameManager.GetInstance().DisplayGameOver(teamIndex);
        }

        /// <summary>
        /// Creates the Revealer from the current range, faction and vertical vision, and registers
        /// it with FogOfWar. OnDestroy unregisters it.
        /// </summary>
        public void InitRevealer()
        {
            _Revealer = new Revealer(VisionRange, Faction, UpVision, gameObject);
            FogOfWar.RegisterRevealer(_Revealer);
        }



        void OnDestroy()
        {
            if (_Revealer != null)
            {
                FogOfWar.UnRegisterRevealer(_Revealer);
            }
        }

        /// <summary>
        /// The revealer is unregistered before its fields change and re-registered after, so
        /// FogOfWar holds it with the new values. InitRevealer must have run first.
        /// </summary>
        public void ChangeFaction(int _Faction)
        {
            this.Faction = _Faction;
            FogOfWar.UnRegisterRevealer(_Revealer);
            _Revealer.Faction = _Faction;
            FogOfWar.RegisterRevealer(_Revealer);


        }



        public void ChangeFactionAndRange(int _faction, float _visionRange)
        {
            this.Faction = _faction;
            this.VisionRange = _visionRange;
            FogOfWar.UnRegisterRevealer(_Revealer);
            _Revealer.Faction = _faction;
            _Revealer.VisionRange = _visionRange;
            FogOfWar.RegisterRevealer(_Revealer);
        }
        public void ChangeRange(float range)
        {
            this.VisionRange = range;
            FogOfWar.UnRegisterRevealer(_Revealer);
            _Revealer.VisionRange = range;
            FogOfWar.RegisterRevealer(_Revealer);
        }

        /// <summary>
        /// Every 0.1 s, an object of another faction is shown while FogOfWar reveals its position
        /// to the shown faction. Otherwise it is hidden TurnOffDelay seconds after it left view.
        /// For example, with a 0.5 s delay, leaving at t = 10 hides it on the first tick at or
        /// after 10.5.
        /// </summary>
        private IEnumerator<float> _RevealerObjectVisibleControl()
        {
            while (true)
            {
                yield return Timing.WaitForSeconds(0.1f);
                if (Hide && Time.time >= StartTime + TurnOffDelay)
                {
                    HideObject.SetActive(false);
                }

                // Keeps the revealer's range in step with VisionRange on every tick.
                _Revealer.VisionRange = VisionRange;
                if (Faction != FogOfWar.RevealFaction)
                {
                    if (FogOfWar.IsPositionRevealedByFaction(transform.position, FogOfWar.RevealFaction))
                    {
                        if (Hide)
                        {
                            Hide = false;
                        }
                        HideObject.SetActive(true);
                    }
                    else if (!Hide)
                    {
                        StartTime = Time.time;
                        Hide = true;
                    }
                }
                else if (!HideObject.activeInHierarchy)
                {
                    HideObject.SetActive(true);
                }
            }
        }

        #region Zombie Team Props 

        /// <summary>
        /// Skill_ methods are called by name through UseSkill's Invoke, and each starts its
        /// coroutine. The skillNum values select the slot whose duration and effect are used.
        /// </summary>
        private void Skill_Run()
        {
            Timing.RunCoroutine(_Skill_speed());
        }

        /// <summary>
        /// Speeds the player up 1.7× and doubles the animator Speed for the slot 0 duration, then
        /// restores both.
        /// </summary>
        private IEnumerator<float> _Skill_speed()
        {
            int skillNum = 0;
            SpawnFxToThisView(skillNum);

            ani.SetFloat("Speed", 2);
            extraMoveSpeed = 1.7f;
            yield return Timing.WaitForSeconds(skillData[skillNum].skillDuration);
            extraMoveSpeed = 1;
            ani.SetFloat("Speed", 1);
        }

        private void Skill_Shield()
        {
            Timing.RunCoroutine(_Skill_shield());
        }

        /// <summary>
        /// Spawns a networked shield 1 unit up and 1.5 units ahead of the skill turret. Its despawn
        /// delay is set before the buffered activation RPC, so players joining later also receive
        /// the activation.
        /// </summary>
        private IEnumerator<float> _Skill_shield()
        {
            int skillNum = 1;

            yield return Timing.WaitForSeconds(0f);

            SpawnFxToThisView(skillNum);

            GameObject shieldObject = PhotonNetwork.Instantiate("Prefabs/Shield_Instantiate", skillTurret.position + Vector3.up * 1f + skillTurret.forward * 1.5f, skillTurret.rotation, 0);
            ShieldScript shieldScript = shieldObject.GetComponent<ShieldScript>();

            shieldScript.despawnDelay = skillData[skillNum].skillDuration;
            shieldObject.GetPhotonView().RPC("RPC_Activate", PhotonTargets.AllBufferedViaServer, PlayerExtensions.GetTeam(GetView()));

            yield break;
        }

        private void Skill_energyBall()
        {
            Timing.RunCoroutine(_Skill_energyBall());
        }

        /// <summary>
        /// Locks movement for 1.5 s in total: a 0.6 s wind-up, the energy-ball shot, then 0.9 s of
        /// recovery.
        /// </summary>
        private IEnumerator<float> _Skill_energyBall()
        {
            int skillNum = 1;
            isMovable = false;
            ani.SetBool("isUltimateAttack", true);
            yield return Timing.WaitForSeconds(0.6f);

            SpawnAttatchedFxToThisView(skillNum);

            ShootProjectile(MissileType.energyBall);
            ani.SetBool("isUltimateAttack", false);
            yield return Timing.WaitForSeconds(0.9f);
            isMovable = true;

            yield return 0f;
        }

        private void Skill_Reload()
        {
            Timing.RunCoroutine(_Skill_Reload());
        }

        /// <summary>
        /// Refills the magazine instantly through ReloadComplete and plays the slot 0 effect.
        /// </summary>
        private IEnumerator<float> _Skill_Reload()
        {
            ReloadComplete();
            int skillNum = 0;
            //Effect
            SpawnAttatchedFxToThisView(skillNum);
            yield return 0f;
        }

        private void Skill_DoubleShot()
        {
            Timing.RunCoroutine(_Skill_doubleAttack());
        }

        /// <summary>
        /// Enables the second projectile per shot for the slot 1 duration.
        /// </summary>
        private IEnumerator<float> _Skill_doubleAttack()
        {
            int skillNum = 1;

            SpawnAttatchedFxToThisView(skillNum);

            isDoubleAttack = true;
            yield return Timing.WaitForSeconds(skillData[skillNum].skillDuration);
            isDoubleAttack = false;
        }

        // 레이저
        private void Skill_flashLaser()
        {
            Timing.RunCoroutine(_Skill_flashLaser());
        }

        /// <summary>
        /// Same wind-up, shot and recovery timing as the energy ball, with a laser projectile.
        /// </summary>
        private IEnumerator<float> _Skill_flashLaser()
        {

            int skillNum = 1;
            isMovable = false;
            ani.SetBool("isUltimateAttack", true);


            yield return Timing.WaitForSeconds(0.6f);

            SpawnAttatchedFxToThisView(skillNum);

            ShootProjectile(MissileType.laser);
            ani.SetBool("isUltimateAttack", false);
            yield return Timing.WaitForSeconds(0.9f);
            isMovable = true;

            yield return 0f;
        }

        private void Skill_Mine()
        {
            Timing.RunCoroutine(_Skill_mine());
        }

        /// <summary>
        /// Locks movement for a 1 s planting animation, then instantiates a networked mine at the
        /// player's feet. The buffered activation RPC passes the owner's view ID and two fixed
        /// values.
        /// </summary>
        private IEnumerator<float> _Skill_mine()
        {
            int skillNum = 0;
            SpawnFxToThisView(skillNum);

            isMovable = false;
            ani.SetBool("mine", true);
            yield return Timing.WaitForSeconds(1f);

            GameObject mineObject = PhotonNetwork.Instantiate("Prefabs/Mine_Instantiate", transform.position, Quaternion.Euler(90, 0, 0), 0);
            dmProjectileMine mineScript = mineObject.GetComponent<dmProjectileMine>();
            mineScript.gameObject.GetPhotonView().RPC("RPC_Activate", PhotonTargets.AllBufferedViaServer, photonView.viewID, 30, 60f);

            ani.SetBool("mine", false);
            isMovable = true;
        }


    

        private void Skill_PowerShot()
        {
            Timing.RunCoroutine(_Skill_powerShot());
        }

        /// <summary>
        /// Arms the +50% bonus for the next raycast shot. The value 5 only matters because it is
        /// nonzero.
        /// </summary>
        private IEnumerator<float> _Skill_powerShot()
        {
            int skillNum = 1;
            SpawnAttatchedFxToThisView(skillNum);
            ultimateSkillDamage = 5;
            yield return 0f;
        }

        private void Skill_laserCannon()
        {
            Timing.RunCoroutine(_Skill_laserCannon());
        }

        /// <summary>
        /// Same wind-up, shot and recovery timing as the energy ball, firing an ironCannon
        /// projectile.
        /// </summary>
        private IEnumerator<float> _Skill_laserCannon()
        {
            int skillNum = 1;
            isMovable = false;
            ani.SetBool("isUltimateAttack", true);


            yield return Timing.WaitForSeconds(0.6f);

            SpawnAttatchedFxToThisView(skillNum);

            ShootProjectile(MissileType.ironCannon);


            ani.SetBool("isUltimateAttack", false);
            yield return Timing.WaitForSeconds(0.9f);

            isMovable = true;

            yield return 0f;
        }

        private void Skill_Heal()
        {
            Timing.RunCoroutine(_Skill_Heal());
        }

        /// <summary>
        /// Fires a heal missile along the skill turret, then waits 0.45 s.
        /// </summary>
        private IEnumerator<float> _Skill_Heal()
        {
            int skillNum = 0;
            SpawnFxToThisView(skillNum);
            ShootProjectile(MissileType.HealingMissile);
            yield return Timing.WaitForSeconds(0.45f);
        }


        //upArmor
        private void Skill_Armor()
        {
            Timing.RunCoroutine(_Skill_Armor());
        }

        /// <summary>
        /// Spawns a networked armor zone at the player's position that despawns after the slot 1
        /// duration and is activated for this player's team on all clients.
        /// </summary>
        private IEnumerator<float> _Skill_Armor()
        {
            int skillNum = 1;

            GameObject shieldObject = PhotonNetwork.Instantiate("Prefabs/ArmorUpZone_Instantiate", transform.position, Quaternion.identity, 0);
            dmArmorZoneScript armorScript = shieldObject.GetComponent<dmArmorZoneScript>();

            armorScript.despawnDelay = skillData[skillNum].skillDuration;
            shieldObject.GetPhotonView().RPC("RPC_Activate", PhotonTargets.AllBufferedViaServer, PlayerExtensions.GetTeam(GetView()));

            yield return Timing.WaitForSeconds(0f);
            SpawnFxToThisView(skillNum);
        }

        //생존 모드의 좀비
        private void Skill_Dash()
        {
            Timing.RunCoroutine(_Skill_Dash());
        }

        /// <summary>
        /// Same effect as the run skill, using the slot 0 duration.
        /// </summary>
        private IEnumerator<float> _Skill_Dash()
        {
            int skillNum = 0;
            SpawnFxToThisView(skillNum);

            ani.SetFloat("Speed", 2);
            extraMoveSpeed = 1.7f;
            yield return Timing.WaitForSeconds(skillData[skillNum].skillDuration);
            extraMoveSpeed = 1;
            ani.SetFloat("Speed", 1);
        }

        private void Skill_ArmorUp()
        {
            Timing.RunCoroutine(_Skill_ArmorUp());
        }

        /// <summary>
        /// Plays the slot 1 effect only.
        /// </summary>
        private IEnumerator<float> _Skill_ArmorUp()
        {
            int skillNum = 1;
            yield return Timing.WaitForSeconds(0f);
            SpawnFxToThisView(skillNum);
        }

        /// <summary>
        /// The character index is cast to byte, so indexes above 255 would wrap.
        /// </summary>
        void SpawnAttatchedFxToThisView(int skillNum)
        {
            photonView.RPC("RPC_Fx_Att", PhotonTargets.AllViaServer, (byte)PlayerExtensions.GetCurrentCharacter(GetView()), (byte)skillNum);

        }
        void SpawnFxToThisView(int skillNum)
        {
            photonView.RPC("RPC_Fx", PhotonTargets.AllViaServer, (byte)PlayerExtensions.GetCurrentCharacter(GetView()), (byte)skillNum);
        }

        void SpawnEffectToThisView()
        {
            // Plays the conversion effect on every client.
            photonView.RPC("RPC_Eff", PhotonTargets.AllViaServer);//좀비 로컬에서 나오는.. 
        }
        #endregion

        /// <summary>
        /// In the Intro scene the player is only a scaled-down preview, with sync components and
        /// this script disabled. Elsewhere, per-instance setup must come before owner setup and
        /// before ResetCharValues, which needs skillData and ani.
        /// </summary>
        private void Awake()
        {
            if (SceneManager.GetActiveScene().name == "Intro")
            {
                transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                healthSlider.gameObject.SetActive(false);
                GetComponent<PhotonAnimatorView>().enabled = false;
                GetComponent<PhotonTransformView>().enabled = false;
                GetComponent<UIBillboard>().enabled = false;
                this.enabled = false;
            }
            else
            {
                debugStrings = new string[10];

                InitAllMyViewsOnlyOnce();

                if (photonView.isMine)
                {
                    // The owning instance registers itself as the local player before the
                    // owner-only setup that depends on it.
                    GameManager.GetInstance().localPlayer = this;
                    InitLocalPlayerOnlyOnce();
                    PlayerNumberChangedEvent();

                    if (GetMode() == GameMode.Zombie || GetMode() == GameMode.ZombieSurvival)
                    {
                        GameManager.GetInstance().ChangeShowFaction(PlayerExtensions.GetTeam(GetView()));
                    }
                }

                ResetCharValues();
            }
        }
    



        public void PlayerNumberChangedEvent()
        {
            // Raises the Photon event that tells clients a player entered or left.
            NetworkManagerCustom.GetInstance().PerformPhotonRaiseEvent(RaiseEventCode.PlayerEnterOrExitEvent);
        }

        [PunRPC]
        public void RPC_ResetZombieMode()
        {
            // Whichever view receives this RPC, the flag is written on the local player's own
            // view. When there is no local player yet, it does nothing.
            if (!GameManager.GetInstance().localPlayer)
            {
                return;
            }

            PlayerExtensions.SetIsZombie(GameManager.GetInstance().localPlayer.GetView(), true);
        }

        /// <summary>
        /// Zombies use zombieList[0] and humans use the character at their index. The character's
        /// skillName list must have at most three entries, since skillData holds three slots.
        /// </summary>
        private void LoadCurrCharacterValues()
        {

            int currentCharIndex = PlayerExtensions.GetCurrentCharacter(GetView());
            int currentWeaponIndex = 0;

            CharacterDatas currChar  =null;
            if (!PlayerExtensions.GetIsZombie(GetView()))
            {
                currChar = dmGameDataManager.instance.characterList[currentCharIndex];
            }
            else
            {
                currChar = dmGameDataManager.instance.zombieList[0];
            }
            byte skillSize = (byte)currChar.skillName.Length;

            for (byte i = 0; i < skillSize; i++)
            {
                SkillDatas skillData_ = dmGameDataManager.instance.GetSkillWithSkillName(currChar.skillName[i]);

                skillData[i].cooltime = skillData_.cooltime;
                skillData[i].skillDuration = skillData_.duration;
                skillData[i].skillFuncName = skillData_.funcName;
                skillData[i].audio_skill = skillData_.sound;
                skillData[i].particle_skill = skillData_.particle;
                skillData[i].isTurnOn = true;

            }

            damage = currChar.damage;

            moveSpeed = currChar.moveSpeed;
            extraMoveSpeed = 1;

            maxHealth = currChar.maxHealth;
            attackRange = currChar.attackRange;
            visionRange = currChar.visionRange;


            // The character's weapon kind selects which chosen-variant player property to read.
            // Any other kind uses variant 0.
            int weaponIndex = 0;
            if (currChar.weaponIndex == (byte)dmWeaponKind.Rifle)
            {
                weaponIndex = PlayerExtensions.GetCurrentRifle(GetView());
            }

            if (currChar.weaponIndex == (byte)dmWeaponKind.Pistol)
            {
                weaponIndex = PlayerExtensions.GetCurrentPistol(GetView());
            }

            if (currChar.weaponIndex == (byte)dmWeaponKind.Sniper)
            {
                weaponIndex = PlayerExtensions.GetCurrentSniper(GetView());
            }

            if (currChar.weaponIndex == (byte)dmWeaponKind.SubMachineGun)
            {
                weaponIndex = PlayerExtensions.GetCurrentSM(GetView());
            }
            if (currChar.weaponIndex == (byte)dmWeaponKind.MachineGun)
            {
                weaponIndex = PlayerExtensions.GetCurrentMachineGun(GetView());
            }

            currentWeaponIndex = weaponIndex;

            // Weapons are indexed first by kind, then by variant.
            currWeapon = dmGameDataManager.instance.weapons[currChar.weaponIndex].weapon[weaponIndex];


            // Zombies get a 1.5 range, zero damage, a 0.3 s cooldown and ten rounds. Their hits
            // convert humans instead of dealing damage.
            if (PlayerExtensions.GetIsZombie(GetView())) //좀비영역
            {
                attackRange = 1.5f;
                shotSound = currWeapon.shotSound;
                damage = 0;
                cooltime = 0.3f;
                maxAmmo = 10;
                // Refills ammo to the new maxAmmo and clears any reload in progress.
                ReloadComplete();
                currSpread = 0;
            }
            else //인간영역
            {
                shotSound = currWeapon.shotSound;
                damage = currWeapon.damage;
                cooltime = currWeapon.cooltime;
                reloadSound = currWeapon.reloadSound;
                reloadStartSound = currWeapon.reloadStartSound;
                reloadMiddleSound = currWeapon.reloadMiddleSound;
                reloadEndSound = currWeapon.reloadEndSound;

                maxAmmo = currWeapon.maxAmmo;



                ReloadComplete();

                // The animator multipliers for this reloadSpeed and cooltime are applied later by
                // SetThis.
                reloadSpeed = currWeapon.reloadSpeed;
            }

            RefreshAmmoText();

            if (photonView.isMine)
            {
                for (byte i = 0; i < skillSize; i++)
                {
                    SkillDatas skillData_ = dmGameDataManager.instance.GetSkillWithSkillName(currChar.skillName[i]);
                    GameManager.GetInstance().ui.skillJoystick[i].infoImage.sprite = skillData_.buttonIconIdle;
                }

                // Zombies get no reload button and no second skill button.
                if (PlayerExtensions.GetIsZombie(GetView()))
                {
                    GameManager.GetInstance().ui.reloadBtn.gameObject.SetActive(false);
                    GameManager.GetInstance().ui.skillJoystick[1].btn.transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    GameManager.GetInstance().ui.reloadBtn.gameObject.SetActive(true);
                    GameManager.GetInstance().ui.skillJoystick[1].btn.transform.parent.gameObject.SetActive(true);
                }


            }

            characterManager.UpdateCharacter(currentCharIndex, currentWeaponIndex, PlayerExtensions.GetIsZombie(GetView()));

            // Transform lookups are deferred until after characterManager has swapped the model.
            Timing.RunCoroutine(GetPositions(currentCharIndex, currentWeaponIndex).CancelWith(gameObject));
        }

        /// <summary>
        /// After a 0.1 s wait, takes the shot and body-rotation transforms from the current model.
        /// It then parents the muzzle particles to shotPos so they follow the gun.
        /// </summary>
        private IEnumerator<float> GetPositions(int currentCharacter, int currWeaponOfChar)
        {
            yield return Timing.WaitForSeconds(0.1f);

            shotPos = characterManager.GetShotPosition(currentCharacter, currWeaponOfChar, PlayerExtensions.GetIsZombie(GetView()));

            if (!PlayerExtensions.GetIsZombie(GetView()))
            {
                rotatePoint = characterManager.GetBodyRotatePosition(currentCharacter, currWeaponOfChar, PlayerExtensions.GetIsZombie(GetView()));
            }

            targetCanvas.transform.parent.position = transform.position + transform.forward * 5f + transform.up * 1.7f;

            for (int i = 0; i < ShotParticles.Length; i++)
            {
                ShotParticles[i].transform.position = shotPos.position;
                ShotParticles[i].transform.rotation = shotPos.rotation;
                ShotParticles[i].transform.parent = shotPos;
            }
        }


        //Debug Mode
        public void Debug_ChangeThisPlayerToZombie(bool b)
        {
            PlayerExtensions.SetIsZombie(GetView(), b);
            ChangeThisPlayerToZombie(true);


        }

        /// <summary>
        /// For example, 7 rounds of 30 shows "7 / 30".
        /// </summary>
        public void RefreshAmmoText()
        {
            ammoText.text = ammo + " / " + maxAmmo;
        }


        /// <summary>
        /// 1. 좀비로 변하므로 이펙트를 실행한다. 
        /// 2. 데이터 값 변경하고 동기화
        /// </summary>
        /// <param name="b"></param>
        public void ChangeThisPlayerToZombie(bool b)
        {
            // The effect plays only when turning into a zombie. The property is written first, so
            // the RPCs that reset values and the minimap on every client read the new flag.
            if (b)
            {
                photonView.RPC("RPC_Eff", PhotonTargets.AllViaServer);
            }

            PlayerExtensions.SetIsZombie(GetView(), b);
            photonView.RPC("RPC_ResetCharValues", PhotonTargets.AllViaServer);//프로퍼티 변경하고, 속성들 RPC 으로 동기화
            photonView.RPC("CmdResetMinimap", PhotonTargets.AllViaServer);

            PlayerNumberChangedEvent();
            // A direct local call, so only this client removes the mines.
            RPC_RemoveAllMineOfThisView();
            // Each conversion checks whether the zombie round has ended.
            if (GameManager.GetInstance().CheckIsZombieRoundOver())
            {
                Debug.Log("좀비 라운드 종료 조건 true");
                NetworkManagerCustom.GetInstance().cmdZombieRoundOver(true);
            }
        }

        /// <summary>
        /// Returns this player to human and reloads its values. The owner also returns to its
        /// spawn.
        /// </summary>
        [PunRPC]
        public void RPC_ZombieModeReset()//생존 좀비 모드에서 대기할 때 실행
        {
            PlayerExtensions.SetIsZombie(GetView(), false);

            ResetCharValues();
            if (photonView.isMine)
            {
                ResetPosition();

            }
        }

        [PunRPC]
        public void RPC_ResetCharValues()
        {
            ResetCharValues();

        }

        /// <summary>
        /// Scales a value by a percentage change. For example, 10 with +20 gives 12, and with −50
        /// gives 5.
        /// </summary>
        private float GetRateValue(float value, int plusRate)
        {
            int rate = 100 + plusRate;
            return value * rate / 100f;
        }

        /// <summary>
        /// Reloads character values, clears skill effects and grants 3 s of invincibility. It then
        /// sets the physics layer and fog faction for the mode, and on the owner it refills health
        /// and the minimap.
        /// </summary>
        public void ResetCharValues()
        {
            LoadCurrCharacterValues();
            ResetSkillValues();
            invincibleTime = Time.time + 3.0f;

            if (GetMode() == GameMode.Zombie)
            {
                if (PlayerExtensions.GetIsZombie(GetView()))
                {
                    if (photonView.isMine)
                    {
                        zombieBreath.volume = 0.3f;
                    }
                    else
                    {
                        zombieBreath.volume = 0.8f;
                    }

                    zombieBreath.enabled = true;
                    // Zombies use layer 16 and humans layer 8, which ShootRayCast's zombie-mode
                    // mask treats as the human layer.
                    gameObject.layer = 16;
                }
                else
                {
                    zombieBreath.enabled = false;
                    gameObject.layer = 8;
                }
            }

            else if (GetMode() == GameMode.ZombieSurvival)
            {
                gameObject.layer = 8;
            }

            else if (GetMode() == GameMode.TeamDeathmatch)
            {
                // Layer 13 + actual team matches ShootRayCast's team-deathmatch mask, so a
                // player's own team is not hit.
                gameObject.layer = 13 + PlayerExtensions.GetActualTeam(GetView());
            }

            if (GetMode() == GameMode.Zombie || GetMode() == GameMode.ZombieSurvival)
            {
                // Sends faction 0 for humans or 1 for zombies, with the loaded vision range, to
                // all clients.
                photonView.RPC("SetViewFactionAndVisionRange", PhotonTargets.All, (!PlayerExtensions.GetIsZombie(GetView())) ? 0 : 1, (float)visionRange);
            }

            if (photonView.isMine)
            {
                if (GetMode() == GameMode.Zombie && PlayerExtensions.GetIsZombie(GetView()))
                {
                    zombieBreath.volume = 0.3f;
                }

                // Health is refilled through the player property, which other clients also see.
                PlayerExtensions.SetHealth(GetView(), this.maxHealth);
                speedSlowDownRate = 1;

                if (RoomExtensions.GetMode(PhotonNetwork.room) == GameMode.Zombie)
                {
                    // Zombie mode gives the minimap a range of 0. The other modes use the vision
                    // range.
                    dmMinimapScript.instance.SetMinimapProperties(transform, 0);
                }
                else
                {
                    dmMinimapScript.instance.SetMinimapProperties(transform, visionRange);
                }

                if (GetMode() == GameMode.Zombie || GetMode() == GameMode.ZombieSurvival)
                {
                    int ThisCharFaction = !PlayerExtensions.GetIsZombie(GetView()) ? 0 : 1;
                    GameManager.GetInstance().ChangeShowFaction(ThisCharFaction);
                }

            }

            OnHealthChange(PlayerExtensions.GetHealth(GetView()));
            if (photonView.isMine)
            {
                // Animator speed multipliers are applied 0.1 s later by the named Invoke of
                // SetThis.
                Invoke("SetThis", 0.1f);

            }

            if (photonView.isMine)
            {
                ResetObjectsWithTeam(PlayerExtensions.GetTeam(GetView()));

            }
        }

        /// <summary>
        /// Applies the animator multipliers for the current cooldown and reload time to this
        /// character.
        /// </summary>
        public void SetThis()
        {

            ChangeFireRate(cooltime, PlayerExtensions.GetCurrentCharacter(GetView()));
            ChangeReloadSpeed(reloadSpeed, PlayerExtensions.GetCurrentCharacter(GetView()));
        }

        #region Mine

        [PunRPC]
        void RPC_RemoveAllMineOfThisView()
        {
            // Destroys, without effects, every tagged mine owned by this GameObject.
            ReadOnlyCollection<GameObject> mines = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("Mine");
            bool isSomethingToRemove = false;

            for (int i = 0; i < mines.Count; i++)
            {
                dmProjectileMine projectile = mines[i].GetComponent<dmProjectileMine>();

                if (projectile.owner == gameObject)
                {
                    isSomethingToRemove = true;
                    projectile.DestroyMineWithoutFX();
                }
            }

            if (isSomethingToRemove)
            {
                Debug.Log("[DM] RPC_RemoveAllMineOfThisView 지뢰 제거 한것이 있다. :: " + GetType());
            }
        }

        /// <summary>
        /// 팀이 바꼈을 때 다른 이팩트 변경
        /// </summary>
        private void ResetObjectsWithTeam(int thisClientTeamIndex)
        {
            // After a team change, updates each owned mine's visibility and each shield's colour
            // relative to the local team.
            ReadOnlyCollection<GameObject> mines = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("Mine");
            for (int i = 0; i < mines.Count; i++)
            {
                dmProjectileMine mineScript = mines[i].GetComponent<dmProjectileMine>();

                if (mineScript.owner == null)
                {
                    continue;
                }

                mineScript.SetThisMineVisibleWithMyTeamIndex(thisClientTeamIndex);
            }

            ReadOnlyCollection<GameObject> shields = PigeonCoopToolkit.AllTheTags.Tags.FindGameObjectsWithTag("Shield");
            for (int i = 0; i < shields.Count; i++)
            {
                ShieldScript shieldScript = shields[i].GetComponent<ShieldScript>();
                shieldScript.SetThisShieldColorWithMyTeamIndex(thisClientTeamIndex);
            }
        }
        #endregion

        /// <summary>
        /// Owner-only setup. The shot cooldown starts at 1 s and is ready now, every skill is
        /// ready, and the listeners and loops start. The Rigidbody and camera are only assigned
        /// here, so Move and ResetPosition depend on this having run.
        /// </summary>
        private void InitLocalPlayerOnlyOnce()
        {
            int currentCharIndex = PlayerExtensions.GetCurrentCharacter(GetView());


            CharacterDatas currChar = null;
            if (!PlayerExtensions.GetIsZombie(GetView()))
            {
                currChar = dmGameDataManager.instance.characterList[currentCharIndex];
            }
            else
            {
                currChar = dmGameDataManager.instance.zombieList[0];
            }

            cooltime = 1f;

            nextFire = Time.time;

            byte skillSize = (byte)currChar.skillName.Length;


            for (byte i = 0; i < skillSize; i++)
            {
                skillData[i].nextFire = Time.time;
                GameManager.GetInstance().ui.skillJoystick[i].cooltimeText.text = string.Empty;
            }

            SetControlListener();

            activateCoroutineGroup();


            // rb is assigned only on the owning client.
            rb = GetComponent<Rigidbody>();
            camFollow = Camera.main.GetComponent<FollowTarget>();
            camFollow.target = turret;
            GameManager.GetInstance().ui.MinimapEnable(true);
            PlayerExtensions.SetHasInstantiate(GetView(), true);
        }

        /// <summary>
        /// Setup that runs for every copy, owned or remote, once per object.
        /// </summary>
        private void InitAllMyViewsOnlyOnce()
        {
            int currentCharIndex = PlayerExtensions.GetCurrentCharacter(GetView());

            if (GetMode() == GameMode.Zombie)
            {
                // The fog visibility loop runs only in Zombie mode, while the revealer itself is
                // created in both zombie modes below.
                Timing.RunCoroutine(_RevealerObjectVisibleControl().CancelWith(gameObject));
            }


            if (!GetView().isMine)
            {
                for (int i = 0; i < targetObjectForOwner.Length; i++)
                {
                    targetObjectForOwner[i].SetActive(false);
                }
            }



            CharacterDatas currChar = null;
            if (!PlayerExtensions.GetIsZombie(GetView()))
            {
                currChar = dmGameDataManager.instance.characterList[currentCharIndex];
            }
            else
            {
                currChar = dmGameDataManager.instance.zombieList[0];
            }

            byte skillSize = (byte)currChar.skillName.Length;

            // Always three slots, whatever the character's skill count.
            skillData = new SkillData[3];
            for (byte i = 0; i < skillData.Length; ++i)
            {
                skillData[i] = new SkillData();
            }

            if (GetMode() == GameMode.Zombie || GetMode() == GameMode.ZombieSurvival)
            {
                InitRevealer();
            }

            ani = transform.GetComponent<Animator>();



            blobShadow.SetActive(true);
            label.text = PlayerExtensions.GetName(GetView());

            for (int i = 0; i < ShotParticles.Length; i++)
            {
                // Replaces each muzzle-particle prefab entry with its own scene instance, which
                // GetPositions later parents to the gun.
                ShotParticles[i] = Instantiate(ShotParticles[i], Vector3.zero, Quaternion.identity);

            }
        }

        /// <summary>
        /// Sends a kill message between two view IDs, looking up each one's team.
        /// </summary>
        public void TestKillMessage(int a, int b)
        {
            photonView.RPC("RPC_AddKillMsg", PhotonTargets.AllViaServer, (short)a, (short)PlayerExtensions.GetTeam(PhotonView.Find(a)), (short)b, (short)PlayerExtensions.GetTeam(PhotonView.Find(b)));
        }

        /// <summary>
        /// Reads the game mode from the current room's properties.
        /// </summary>
        public GameMode GetMode()
        {
            return RoomExtensions.GetMode(PhotonNetwork.room);
        }


    }
}
