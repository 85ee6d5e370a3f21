/*
 * Each frame casts a ray from the active camera and, on a hit closer than
 * tightSelectorMaxDistance, looks for an enabled Selectable on the hit object or near it. A found
 * target is stored in Target and shown with its interaction text, name, icon and a danger color.
 * It is activated with Inventory once per press of the interact input; otherwise the target and
 * its display are cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using SiegeSong;

namespace SiegeSong
{
    public class Selector : MonoBehaviour
    {
        [SerializeField] Color dangerColor = Color.red;
        [SerializeField] Color defaultColor = Color.white;
        /// <summary>
        /// In world units; a hit at exactly this distance counts as out of range.
        /// </summary>
        [SerializeField] float tightSelectorMaxDistance = 2;
        public Selectable Target;
        public InventoryManager Inventory;

        public Text TightSelectorText;
        public Image TightSelectorIcon;

        public Text LooseSelectorText;
        public Image LooseSelectorIcon;

        public GameObject LooseSelector;

        public CameraManager CameraManager;

        public Sprite DefaultIcon;


        #region Input

        /// <summary>
        /// Current state of the interact input, read every frame; activation follows its change
        /// from false to true.
        /// </summary>
        public bool InteractInputNewState;

        #endregion

        /// <summary>
        /// True after an activation until the interact input is released.
        /// </summary>
        private bool interacting;


        void Start()
        {
        }

        void Update()
        {
            if (!this.InteractInputNewState) {
                interacting = false;
            }
            GameObject CameraObject = CameraManager.ActiveCamera;
            RaycastHit hit;
            // The ray has no length limit; range is checked by the distance from the camera to the
            // hit point.
            if (Physics.Raycast(CameraObject.transform.position, CameraObject.transform.forward, out hit)) {
                if (Vector3.Distance(CameraObject.transform.position, hit.point) < tightSelectorMaxDistance) {
                    // Search order is the hit object, its children, then its parent, grandparent
                    // and great-grandparent; the first Selectable found is used.
                    Selectable _Target = hit.transform.gameObject.GetComponent<Selectable>();
                    if (_Target == null) {
                        _Target = hit.transform.gameObject.GetComponentInChildren<Selectable>();
                    }
                    if (_Target == null && hit.transform.parent != null) {
                        _Target = hit.transform.parent.gameObject.GetComponent<Selectable>();
                    }
                    if (_Target == null && hit.transform.parent != null) {
                        _Target = hit.transform.parent.gameObject.GetComponent<Selectable>();
                    }
                    if (_Target == null && hit.transform.parent != null && hit.transform.parent.parent != null) {
                        _Target = hit.transform.parent.parent.gameObject.GetComponent<Selectable>();
                    }
                    if (_Target == null && hit.transform.parent != null && hit.transform.parent.parent != null && hit.transform.parent.parent.parent != null) {
                        _Target = hit.transform.parent.parent.parent.gameObject.GetComponent<Selectable>();
                    }
                    // A disabled Selectable is treated as no target.
                    if (_Target != null && _Target.enabled) {
                        Target = _Target;
                        TightSelectorText.text = _Target.Interaction + " " + _Target.Name;
                        TightSelectorIcon.sprite = _Target.Icon;
                        // Only set while a target is shown; an empty text keeps the last color.
                        if (_Target.Danger) {
                            TightSelectorText.color = dangerColor;
                        } else {
                            TightSelectorText.color = defaultColor;
                        }
                        // Activation fires once per press: interacting stays true while the input
                        // is held and resets when it is released, wherever the player looks.
                        if (this.InteractInputNewState) {
                            if (!interacting) {
                                interacting = true;
                                _Target.Activate(Inventory);
                            }
                        } else {
                            interacting = false;
                        }
                    }
                    else {
                        // All three miss cases clear Target, empty the text and show DefaultIcon.
                        Target = null;
                        TightSelectorText.text = "";
                        TightSelectorIcon.sprite = DefaultIcon;
                    }
                }
                else {
                    Target = null;
                    TightSelectorText.text = "";
                    TightSelectorIcon.sprite = DefaultIcon;
                }
            }
            else {
                Target = null;
                TightSelectorText.text = "";
                TightSelectorIcon.sprite = DefaultIcon;
            }
        }
    }
}
