/*
 * Marks a spot the camera should center on when the player walks into an area. It holds two scene
 * objects: one whose position is the camera focus point, and one that marks the trigger area. At
 * Start it builds a CameraFocusParam from the focus position and offset. A child collider calls
 * OnPlayerEnters, which hands that param to CameraController.Instance.
 */
using DG.Tweening;
using UnityEngine;

namespace OrthoIso
{
    public class CameraFocusTrigger : MonoBehaviour
    {
        // where should camera focus
        public Vector3 FocusCenterPos { get => m_cameraFocusPosition.transform.position; set => m_cameraFocusPosition.transform.position = value; }

        public Vector3 TriggerAreaPos { get => m_triggerAreaPosition.transform.position; set => m_triggerAreaPosition.transform.position = value; }

        public GameObject CameraFocusGameObject => m_cameraFocusPosition;
        public GameObject TriggerAreaGameObject => m_triggerAreaPosition;

        /// <summary>
        /// Added to the focus point when the param is built. The default lifts it 2 units up.
        /// </summary>
        public Vector3 cameraFocusOffset = new Vector3(0, 2, 0);


        [SerializeField]
        private GameObject m_cameraFocusPosition;
        [SerializeField]
        private GameObject m_triggerAreaPosition;

        private CameraFocusParam m_focusParam;

        private void Start()
        {
            // The param is built once, from the values at Start. Setting FocusCenterPos or
            // cameraFocusOffset later does not change what SetCameraFocus sends.
            m_focusParam = new CameraFocusParam(FocusCenterPos, cameraFocusOffset);
        }

        public void SetCameraFocus()
        {
            Debug.Log("player enters trigger " + name + " setting camera ", gameObject);
            CameraController.Instance.SetCameraFocusCenter(m_focusParam);
        }

        public void OnPlayerEnters()
        {
            SetCameraFocus();
        }
    }
}
