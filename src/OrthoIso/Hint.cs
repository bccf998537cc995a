using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace OrthoIso
{
    //manages a 3D hint icon
    public class Hint : MonoBehaviour
    {
        public HintType hintType = HintType.CARRYABLE; //which type of hint is this
        public View activeView = View.NONE; //which view this hint is shown in

        //each platform type has a different mat
        public List<Material> platformMats = new List<Material>(4);

        //each hint type is a differnet ratio
        private static List<List<Vector2>> ratios = new List<List<Vector2>>
        {
            new List<Vector2>            //BUTTON - iso - iso - above - carry
            {
                // Rows are indexed by HintType and columns by InputType, so each row needs exactly
                // four entries in InputType order.
                new Vector2(1f, 0.4f),
                new Vector2(0.8f, 0.8f),
                new Vector2(0.8f, 0.8f),
                new Vector2(0.8f, 0.8f)
            },
            new List<Vector2>           //CARRYABLE - iso - above - above - above
            {
                new Vector2(1f, 0.5f),
                new Vector2(1f, 0.4f),
                new Vector2(1f, 0.4f),
                new Vector2(0.7f, 0.8f)
            },
            new List<Vector2>          //DIRECTION - above - above- above- above
            {
                new Vector2(0.8f, 0.8f),
                new Vector2(0.8f, 0.8f),
                new Vector2(0.8f, 0.8f),
                new Vector2(0.8f, 0.8f)
            }
        };

        //reference to the collider
        [HideInEditor]
        public BoxCollider boxCollider;
        //ref to our quad
        [HideInEditor]
        public MeshRenderer myQuad;
        //ref to camera for billboarding
        [HideInEditor]
        public CameraController cameraController;
        //ref to projectable object - for carrying
        [HideInEditor]
        public Projectable parentProj;
        //is the player currently inside?
        [HideInEditor]
        public bool playerInside = false;

        private Tweener myTween;

        void Awake()
        {
            SetRefs();
            // Hides at once on load so the quad starts transparent and disabled until the player
            // enters.
            ShowIndicator(false, 0f);
        }

        //set references if empty
        public void SetRefs()
        {
            if(boxCollider == null)
            {
                boxCollider = GetComponent<BoxCollider>();
            }

            if(parentProj == null)
            {
                // The hint must sit under a parent object, or this throws.
                parentProj = transform.parent.GetComponent<Projectable>();
            }

            if (myQuad == null)
            {
                // A child named "Quad" with a MeshRenderer must exist under this object.
                myQuad = transform.Find("Quad").GetComponent<MeshRenderer>();
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            if (cameraController == null)
            {
                // Falls back to the shared CameraController when none is assigned.
                cameraController = CameraController.Instance;
            }

            if (hintType == HintType.CARRYABLE)
            {
                // Only carryable hints listen for carry changes; OnDestroy removes listeners under
                // the same condition.
                Events.CarryChangeEvent.AddListener(OnCarry);
            }

            Events.ViewTweeningEvent.AddListener(OnViewChange);
        }

        //i know this may be useless since the hints are getting destroyed anyways
        //but i'd like to do clean ups
        void OnDestroy()
        {
            if (hintType == HintType.CARRYABLE)
            {
                Events.CarryChangeEvent.RemoveListener(OnCarry);
            }

            Events.ViewTweeningEvent.RemoveListener(OnViewChange);
        }

        // Update is called once per frame
        void Update()
        {
            if(myQuad != null && myQuad.enabled)
            {
                // Copying the camera's forward keeps the quad parallel to the view plane rather
                // than pointing at the camera position.
                myQuad.transform.forward = cameraController.transform.forward;
            }
        }

        //////////////////////////////////////////////////////////
        //trigger stuff
        //////////////////////////////////////////////////////////
        //detect if the player is in the trigger box
        public void OnTriggerEnter(Collider collider)
        {
            if(collider.GetComponent<PlayerController>())
            {
                playerInside = true;
                ShowIndicator(SameView(), 0.3f);
            }
        }

        public void OnTriggerExit(Collider collider)
        {
            if(collider.GetComponent<PlayerController>())
            {
                playerInside = false;
                ShowIndicator(false, 0.3f);
            }
        }

        //////////////////////////////////////////////////////////
        //texture stuff
        //////////////////////////////////////////////////////////
        //fades the sprite in or out
        //also this updates all the data related to this 3d image
        public void ShowIndicator(bool isShown, float duration = 0.3f)
        {
            if (isShown)
            {
                // Killing an earlier fade-out stops its OnComplete from disabling the quad after
                // it is shown again.
                if (myTween != null)
                {
                    myTween.Kill();
                }

                myQuad.enabled = true;

                //platform type defined by VirtualInput is INDEXED to the platformMats
                myQuad.material = platformMats[(int)VirtualInput.CurrentInputType];

                //ratio defined by hint type and VirtualInput lol
                Vector3 ratio = ratios[(int)hintType][(int)VirtualInput.CurrentInputType];
                // Depth is fixed at 0.25; only x and y come from the table, e.g. CARRYABLE on
                // Gamepad gives (1, 0.4, 0.25).
                ratio.z = 0.25f;
                myQuad.transform.localScale = ratio;

                // Reading myQuad.material gives this renderer its own material instance, so the
                // fade does not touch other hints.
                myTween = myQuad.material.DOFade(1f, duration);
                return;

            }
            else
            {
                if (myTween != null)
                {
                    myTween.Kill();
                }

                // The quad is disabled only once fully faded, so Update keeps turning it during
                // the fade.
                myTween = myQuad.material.DOFade(0f, duration).OnComplete(() =>
                {
                    myQuad.enabled = false;
                });
            }
        }

        //////////////////////////////////////////////////////////
        //event stuff
        //////////////////////////////////////////////////////////
        //if the player picks up something with this hint on it
        //== on show for that pickup hint
        //need to disable the 1 1 1 on it when picked up
        private void OnCarry(CarryState carryState)
        {
            switch(carryState)
            {
                case CarryState.None:
                case CarryState.ReadyToCarry:
                    break;
                case CarryState.Carrying:
                    // New local scale is the old one divided by the lossy scale, cancelling the
                    // parent's scale: a parent at 2 with local 1 gives lossy 2, local 0.5, world
                    // size 1. No axis may have zero lossy scale.
                    Vector3 ls = transform.lossyScale;
                    Vector3 s = transform.localScale;
                    transform.localScale = new Vector3(s.x / ls.x, s.y / ls.y, s.z / ls.z);
                    break;
                default:
                    return;
            }
        }

        //if view is rotating
        //== off show
        private void OnViewChange(bool isStart)
        {
            // Visibility is checked again only when a view turn starts while the player is inside,
            // using whatever currView holds at that moment.
            if(isStart && (playerInside))
            {
                ShowIndicator(SameView(), 0.3f);
            }
        }

        //if ok to show
        //== when player enters the tirgger
        //== after viewing has been changed to another platform

        //likes to DISABLE and ENABLE itself every view change
        private bool SameView()
        {
            // NONE means the hint shows in every view.
            if (activeView == View.NONE)
            {
                return true;
            }
            return cameraController.currView == activeView;
        }

    }
}
