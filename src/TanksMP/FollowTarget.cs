/*
 * Drives a camera that trails a target from a fixed direction and distance, optionally jittered by
 * a decaying shake, and cycles through preset camera spots when there is no target. Start
 * schedules the lookup of the spots parent shortly afterwards, and until it runs the no-target
 * branch of LateUpdate does nothing. DoShake sets the fields that ProcessShake decays and
 * LateUpdate reads each frame. In watch mode, SwitchWatchModeTarget moves the target to another
 * living player's turret on a chosen team.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using PigeonCoopToolkit.AllTheTags;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace TanksMP
{
    public class FollowTarget : MonoBehaviour
    {
        public Transform target;
        public LayerMask hideLayers;

        public float distance = 10f;
        public float height = 5f;

        public float shakeIntensity = 0.5f;
        public float shakeDecay = 0.02f;

        [HideInInspector] public Camera cam;
        [HideInInspector] public Transform camTransform;

        public bool isWatchMode;
        public ShakePattern shakePattern;

        private float currentShakeIntensity;
        /// <summary>
        /// Flips sign each shake step, so Horizontal and Vertical shakes alternate sides.
        /// </summary>
        private int shakeAxis = +1;
        /// <summary>
        /// Lets only one shake loop run; a DoShake during a shake just resets the intensity that
        /// the running loop keeps decaying.
        /// </summary>
        private bool isShakeRunning;

        public Transform cameraSpotsParent;
        private Transform currCameraSpot;
        private int currCameraSpotIndex;
        private float _time;
        
        public int lastWatchIndex;
        
        public void DoShake(ShakePattern sp)
        {
            this.shakePattern = sp;
            this.currentShakeIntensity = this.shakeIntensity;
            StartCoroutine(ProcessShake());
        }

        public void SetWatchMode(bool b)
        {
            isWatchMode = b;
        }
        
        public void SwitchWatchModeTarget(int teamIndex)
        {
            if (!isWatchMode)
            {
                return;
            }

            var players = Tags.FindGameObjectsWithTag("Player");
            Debug.Log("total = " + players.Count);
            // With no players this resets to 0 and the loop below is skipped; it advances even
            // when no new target is found.
            lastWatchIndex++;
            if (lastWatchIndex >= players.Count)
            {
                lastWatchIndex = 0;
            }

            // Scans each player once, wrapping around. With three players and lastWatchIndex now 2
            // it checks 2, 0, 1 and takes the first that is alive, not already the target and on
            // teamIndex; if none qualifies the target is unchanged.
            for (int i = 0, index = lastWatchIndex; i < players.Count; i++, index++)
            {
                if (index >= players.Count)
                {
                    index = 0;
                }

                if (players[index].GetComponent<Player>().ani.GetBool("isDead"))
                {
                    continue;
                }

                if ((players[index].GetComponent<Player>().turret == target))
                {
                    continue;
                }
                
                if (players[index].GetComponent<Player>().GetView().GetTeam() == teamIndex)
                {
                    target = players[index].GetComponent<Player>().turret;
                    break;
                }
            }
        }
        
        public void DoShake(ShakePattern sp, float _shakeIntensity, float _shakeDecay)
        {
            this.shakeIntensity = _shakeIntensity;
            this.shakeDecay = _shakeDecay;
            this.shakePattern = sp;
            this.currentShakeIntensity = this.shakeIntensity;
            Timing.RunCoroutine(ProcessShake());
        }

        IEnumerator<float> ProcessShake()
        {
            if (!isShakeRunning)
            {
                isShakeRunning = true;

                // With intensity 0.5 and decay 0.02 this runs about 25 steps 0.02 seconds apart,
                // roughly half a second.
                while (this.currentShakeIntensity > 0)
                {
                    this.currentShakeIntensity -= this.shakeDecay;                   
                    this.shakeAxis = this.shakeAxis * -1;
                    yield return Timing.WaitForSeconds(0.02f);
                }

                isShakeRunning = false;
            }
            
        }
        
        void Start()
        {
            Invoke("GetCameraSpotParent", 0.01f);
            cam = GetComponent<Camera>();
            camTransform = transform;

            Transform listenerTransform = GetComponentInChildren<AudioListener>().transform;
            // Places the listener distance units ahead along the view, which in follow mode is
            // where the target sits.
            listenerTransform.position = transform.position + (transform.forward * this.distance);
        }

        private void GetCameraSpotParent()
        {
            var cameraSpots = Tags.FindGameObjectsWithTag("CameraSpotsParent");
            // Needs at least one object with this tag and at least one child under it.
            cameraSpotsParent = cameraSpots[0].transform;
            currCameraSpot = cameraSpotsParent.GetChild(0);
        }

        void LateUpdate()
        {
            if (!target)
            {
                if (!cameraSpotsParent)
                {
                    return;
                }

                transform.position = currCameraSpot.position;
                transform.rotation = currCameraSpot.rotation;
                _time += Time.deltaTime;
                // Every 5 seconds the camera moves to the next child spot, wrapping to the first
                // after the last.
                if (_time > 5.0f)
                {
                    _time = 0;
                    currCameraSpotIndex++;
                    if (currCameraSpotIndex > cameraSpotsParent.GetChildCount() - 1)
                    {
                        currCameraSpotIndex = 0;
                    }

                    currCameraSpot = cameraSpotsParent.GetChild(currCameraSpotIndex);
                }

                return;
            }
            
            // This placement only sets the view direction. With distance 10 and height 5 the
            // offset is (-10, 5, 0), forward is about (0.89, -0.45, 0), and the final position is
            // about (-8.94, 4.47, 0) from the target, exactly distance away.
            Vector3 followPos = target.position;
            followPos -= Vector3.right * Mathf.Abs(this.distance);
            followPos.y = target.position.y + Mathf.Abs(this.height);
            transform.position = followPos;
            transform.LookAt(target);
            
            if (this.isShakeRunning)
            {
                // Horizontal shakes along world Z, Vertical along world Y, Sphere to a random
                // point within the current intensity; any other pattern leaves the camera at the
                // first placement.
                if (this.shakePattern == ShakePattern.Horizontal)
                {
                    transform.position = target.position - transform.forward * Mathf.Abs(this.distance) + new Vector3(0, 0, 1) *
                                         (this.currentShakeIntensity * this.shakeAxis);
                }
                else if (this.shakePattern == ShakePattern.Vertical)
                {
                    transform.position = target.position - transform.forward * Mathf.Abs(this.distance) + new Vector3(0, 1, 0) *
                                         (this.currentShakeIntensity * this.shakeAxis);
                }
                else if (this.shakePattern == ShakePattern.Sphere)
                {
                    transform.position = target.position - transform.forward * Mathf.Abs(this.distance) + Random.insideUnitSphere *
                                         (this.currentShakeIntensity);
                }
            }
            else
            {
                transform.position = target.position - transform.forward * Mathf.Abs(this.distance);
            }
            
        }

        public void HideMask(bool shouldHide)
        {
            if (shouldHide)
            {
                // Clears only the hideLayers bits so those layers stop rendering; the else branch
                // sets them back, leaving other layers untouched.
                cam.cullingMask &= ~hideLayers;
            }
            else
            {
                cam.cullingMask |= hideLayers;
            }
        }
    }
}
