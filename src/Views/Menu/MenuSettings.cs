/*
 * Settings button on the intro menu. It is active only while the view mode is Intro and opens
 * settings when clicked. On hover it moves its label by overOffset. When a level with exactly two
 * tiles loads, it shifts itself 5 units along world forward.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Views.Menu
{
    public class MenuSettings : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Button button;
        public Transform text;
        public Vector3 overOffset;

        private ViewController viewController;
        private LevelManager levelManager;
        private TileManager tileManager;
        private Vector3 startPos;
        private Vector3 textStartPos;

        public void Start()
        {
            viewController = Main.GetView<ViewController>();
            levelManager = Main.GetManager<LevelManager>();
            tileManager = Main.GetManager<TileManager>();
            // The world position captured here is the base for every later move, so the shifts
            // never add up.
            startPos = transform.position;
            // Hover offsets are added to this local start position.
            textStartPos = text.transform.localPosition;

            viewController.mode.Bind(OnViewModeChanged);
            levelManager.LevelLoaded += OnLevelLoad;
            button.onClick.AddListener(OnClicked);
        }

        void OnViewModeChanged(ViewController.Modes mode)
        {
            gameObject.SetActive(mode == ViewController.Modes.Intro);
        }

        void OnLevelLoad()
        {
            // Exactly two tiles moves the button 5 units forward from its start, and any other
            // count puts it back.
            if (tileManager.Tiles.Count == 2)
            {
                transform.position = startPos + Vector3.forward * 5f;
            }
            else
            {
                transform.position = startPos;
            }
        }

        void OnClicked()
        {
            viewController.OpenSettings();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            text.localPosition = textStartPos + overOffset;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            text.localPosition = textStartPos;
        }
    }
}
