/*
 * Destroys the GameObject it is attached to 2.5 seconds after Awake, checking the deadline once
 * per frame in Update.
 */
using UnityEngine;



   public class HitEmitterScript : MonoBehaviour
    {
        private float destroyTime;
        
        public void Awake()
        {
            destroyTime = Time.time + 2.5f;
        }
        
        public void Update()
        {
            if (Time.time >= destroyTime)
            {
                Destroy(gameObject);
            }
        }
    }
