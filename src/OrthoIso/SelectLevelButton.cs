/*
 * A level-select button that loads its scene on click and reports hover enter and exit through
 * UILevelSelectFocusEvent. LevelSelectionManager then decides focus and calls Focus or UnFocus,
 * which tween the button's scale and shader tint. Awake gives each button its own material copy,
 * and OnDestroy destroys it. Both Focus and UnFocus return early when the state already matches,
 * so repeated calls start no extra tween.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace OrthoIso
{
    public class SelectLevelButton : MonoBehaviour
    {
        public UIButton button;

        //used to update shader
        public float hoverScale = 1.3f;
        public float hoverAnimTime = 0.2f;
        private int fresnelId;
        private int tintId;
        private int needSpecId;

        /// <summary>
        /// Components run from 0 to 255. The locked color is grey with alpha 50, so locked buttons
        /// show faded.
        /// </summary>
        private static Color32 defaultColor = new Color32(198, 255, 243, 255);
        private static Color32 highlightColor = new Color32(255, 255, 255, 255);
        private static Color32 lockedColor = new Color32(102, 102, 102, 50);
        public float fresnelMin = 0.1f;
        public float fresnelMax = 0.75f;

        public int sceneIdx;
        public Image image;

        public bool isLocked = false;
        public bool isFocused = false;

        private void Awake()
        {
            SetRefs();
        }

        void SetRefs()
        {
            if(button == null)
            {
                button = gameObject.GetComponent<UIButton>();
            }

            if(image == null)
            {
                image = gameObject.GetComponent<Image>();
            }

            // Property IDs are looked up once here, so the tween setters below avoid string
            // lookups on every step.
            fresnelId = Shader.PropertyToID("_FresnelPower");
            tintId = Shader.PropertyToID("_Color");
            needSpecId = Shader.PropertyToID("_NeedSpecular");

            // Each button gets its own material copy. Without it, tinting one button would tint
            // every button sharing the material.
            image.material = Instantiate(image.material);
        }

        // Start is called before the first frame update
        void Start()
        {
            button.onClick.AddListener(LoadLevel);
            button.onHover.AddListener(OnHover);

            int currDataIdx = LevelLoader.GetCurrLevelIdx();

            // A button is passed locked = true when its scene index is beyond the current level
            // index. For example, with the current level at 7, scene 8 is locked.
            SetLocked(sceneIdx > currDataIdx);
        }

        void OnDestroy()
        {
            button.onClick.RemoveListener(LoadLevel);
            button.onHover.RemoveListener(OnHover);
            // Frees the material copy made in SetRefs, which is not released along with the
            // GameObject.
            Destroy(image.material);
        }

        void LoadLevel()
        {
            LevelLoader.LoadScene(sceneIdx);
        }

        void OnHover(bool isEnter)
        {
            if (isEnter)
            {
                // Hover only reports the event. Focus state is changed by the manager's handler,
                // not here.
                Events.UILevelSelectFocusEvent.Invoke(new UIButtonInfo(button, true));
            }
            else
            {

                Events.UILevelSelectFocusEvent.Invoke(new UIButtonInfo(button, false));
            }
        }

        public void Focus()
        {
            if (isFocused)
                return;

            isFocused = true;

            // The local t is shared by both delegates, and DOTween.To drives it from 0 to 1 over
            // hoverAnimTime. Each step lerps scale from 1 to hoverScale. At t = 0.5 with
            // hoverScale 1.3, the scale is 1.15, and the tint is halfway to white.
            float t = 0;

            DG.Tweening.Core.DOGetter<float> getter = delegate ()
            {
                return t;
            };

            DG.Tweening.Core.DOSetter<float> setter = delegate (float x)
            {
                t = x;
                transform.localScale = Mathf.Lerp(1f, hoverScale, t)*Vector3.one;
                image.material.SetColor(tintId, Color.Lerp(defaultColor, highlightColor, t));
            };


            DOTween.To(getter, setter, 1f, hoverAnimTime);
        }

        public void UnFocus()
        {
            if (!isFocused)
                return;

            isFocused = false;

            float t = 0;

            DG.Tweening.Core.DOGetter<float> getter = delegate ()
            {
                return t;
            };

            // Mirrors Focus with the endpoints swapped: scale shrinks from hoverScale back to 1,
            // and the tint returns to default.
            DG.Tweening.Core.DOSetter<float> setter = delegate (float x)
            {
                t = x;
                transform.localScale = Mathf.Lerp(hoverScale, 1f, t)*Vector3.one; ;
                image.material.SetColor(tintId, Color.Lerp(highlightColor, defaultColor, t));
            };

            DOTween.To(getter, setter, 1f, hoverAnimTime);

        }

        public void SetLocked(bool locked)
        {
            //Ignore lock
            isLocked = false;

            // The locked branch greys the image, turns off specular and disables the button so it
            // cannot be clicked. The other branch restores the default tint, specular and
            // clicking.
            if(isLocked)
            {
                image.material.SetColor(tintId, lockedColor);
                image.material.SetFloat(needSpecId, 0);
                button.enabled = false;
            }
            else
            {
                image.material.SetColor(tintId, defaultColor);
                image.material.SetFloat(needSpecId, 1);
                button.enabled = true;
            }
        }
    }
}
