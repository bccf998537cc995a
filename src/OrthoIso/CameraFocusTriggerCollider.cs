/*
 * Detects the player in a trigger collider and calls the parent CameraFocusTrigger once per stay.
 * A flag set in OnTriggerStay and cleared in OnTriggerExit keeps repeated stay callbacks from
 * firing again.
 */
using UnityEngine;

namespace OrthoIso
{
    public class CameraFocusTriggerCollider : MonoBehaviour
    {
        [SerializeField]
        private CameraFocusTrigger m_parentTrigger;

        bool m_playerInside = false;

        private void OnTriggerStay(Collider other)
        {
            if(other.GetComponent<PlayerController>())
            {
                // Only the first stay callback after an exit reaches the parent, so the camera
                // focus is not re-sent every physics step.
                if (!m_playerInside)
                {
                    m_parentTrigger.OnPlayerEnters();
                }

                m_playerInside = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.GetComponent<PlayerController>())
            {
                m_playerInside = false;
            }
        }
    }
}
