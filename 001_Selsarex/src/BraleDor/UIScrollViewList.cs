/*
 * Builds a vertical list of text buttons inside a ScrollRect from a string array, then wires
 * keyboard/gamepad navigation, click and select callbacks, and auto-scrolling for it. A populate
 * call clears the old buttons, clones the template button once per string with each row placed
 * lower than the last, and falls back to a single localized placeholder row when the array is
 * empty. Each button's Select event then calls SetContentPos, which starts a coroutine that eases
 * the content toward the selected row. listButtons is the shared state behind clearing, indexing,
 * navigation and scrolling, and the lerp coroutine handle lets a newer target or mouse-wheel input
 * stop an older ease.
 */
using XtraOps;
using static XtraOps.DebugOps;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using LocalizationManagerRuntime;
using VInspector;

namespace BraleDor
{
    /// <summary>
    /// Takes mouse-wheel input through IScrollHandler and moves the scrollbar directly. Keyboard or
    /// gamepad selection instead moves the content through SetContentPos.
    /// </summary>
    public class UIScrollViewList : MonoBehaviour, IScrollHandler
    {
        /// <summary>
        /// Template row. Clones are parented to the template's own parent, so where the template
        /// sits in the hierarchy decides where the rows go.
        /// </summary>
        [Tooltip("Button thats used to populate the UIScrollView.")]
        [SerializeField] private Button keyButtonPrefab;
        [Tooltip("(Unused legacy code) Used to divide the list into sections.")]
        [SerializeField] private Button keyHeaderPrefab;
        /// <summary>
        /// Set to 1 whenever the list is reset or repopulated. OnScroll also adds wheel offsets to
        /// its value.
        /// </summary>
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private bool useLocalRotation;

        /// <summary>
        /// Used as left and right navigation for every row, including the placeholder row.
        /// </summary>
        [Tooltip("Selectable to focus when navigating left from any list item.")]
        [SerializeField] private Selectable selectOnNavLeft;
        [Tooltip("Selectable to focus when navigating right from any list item.")]
        [SerializeField] private Selectable selectOnNavRight;
        [Tooltip("Navigating down from the last item will select the first list item and vice-versa.")]
        [SerializeField] private bool selectionWrapping;
        [Tooltip("Selectable to focus when navigating up from the first list item. (Instead of wrapping selection.)")]
        [ConditionalField(nameof(selectionWrapping), true)][SerializeField] private Selectable firstItem_selectOnNavUp;
        [Tooltip("Selectable to focus when navigating down from the last list item. (Instead of wrapping selection.)")]
        [ConditionalField(nameof(selectionWrapping), true)][SerializeField] private Selectable lastItem_selectOnNavDown;

        /// <summary>
        /// Preview box whose rotation is applied to vectors by ToCustomSpace.
        /// </summary>
        [SerializeField]
        [Tooltip("Toggle the \"Draw Auto Scroll Bounds\" flag to preview this.")]
        private DebugBox customSpace = new DebugBox()
        {
            bounds = new Bounds(Vector3.zero, Vector3.one),
            color = Color.green
        };
        /// <summary>
        /// Widens the 2D vector to 3D with z = 0 and rotates it by the box's rotation. When
        /// useLocalRotation is set, this object's world rotation is applied first.
        /// </summary>
        private Vector3 ToCustomSpace(Vector2 vector2)
        {
            DebugBox t_space = customSpace;
            if (useLocalRotation)
            {
                t_space.rotation = transform.rotation;
                t_space.rotation *= customSpace.rotation;
            }
            //  https://discussions.unity.com/t/adjust-vector3-by-an-offset-based-on-rotation/97164
            Vector3 vectorv3 = vector2;
            return t_space.rotation * vectorv3;
        }

        /// <summary>
        /// Holds the buttons in row order. Click callbacks look up their index here, and navigation
        /// is wired from this order.
        /// </summary>
        [SerializeField][MyBox.ReadOnly] private List<Button> listButtons = new List<Button>();
        /// <summary>
        /// Gives direct access to the same list. Assigning a new list changes which buttons the
        /// next clear, navigation pass and index lookups act on.
        /// </summary>
        public List<Button> ListButtons
        {
            get => listButtons;
            set => listButtons = value;
        }

        /// <summary>
        /// Fetched lazily by SetContentPos, LerpContentPos_RT and OnScroll. All of them expect a
        /// ScrollRect and a RectTransform on this same GameObject.
        /// </summary>
        private ScrollRect thisScrollRect;
        private RectTransform thisScrollRectTransform;
        /// <summary>
        /// Handle to the running ease so that a new target or wheel input can stop it before
        /// changing the position.
        /// </summary>
        private Coroutine lerpContentPosRT;

        #region UIAudio
        [SerializeField] private AudioSource sfxHover;
        [SerializeField] private AudioSource sfxConfirm;
        #endregion

        #region Config
        [Tooltip("Text to display when given an empty list.")]
        [SerializeField] private Lowk LK_SetupInfo_NothingHere = new()
        {
            TableName  = "OnlineVs",
            EntryKeyName = "UIMenuOnlineVS.Browser.NothingHere"
        };

        /// <summary>
        /// Looked up through the localization table on every read, so it follows the current
        /// language.
        /// </summary>
        public string NoResultsText
        {
            get {
                return LK_SetupInfo_NothingHere.GetLocalizedString("", true, true);
            }
        }

        /// <summary>
        /// Fraction of the frame height used by SetContentPos, both as the no-scroll zone near the
        /// top and to size the overshoot.
        /// </summary>
        [SerializeField] private float autoScrollBounds = 0.5f;
        /// <summary>
        /// Fraction of the remaining distance covered on each frame of the ease.
        /// </summary>
        [SerializeField] private float autoScrollLerp = 0.2f;

        /// <summary>
        /// Added below every row's computed position, so the first row starts this many units under
        /// the top.
        /// </summary>
        [Tooltip("Pixel offset of the first UI element in the list. (moving down)")]
        [SerializeField] private int pixelOffset1 = 20;

        /// <summary>
        /// Static, so it switches logging for every instance at once.
        /// </summary>
        [SerializeField]
        [VInspector.ShowInInspector]
        public static bool s_debugLog = true;
        /// <summary>
        /// Logs only when the dev console is enabled, logging is on, and the message contains none
        /// of excludeKeywords. The keyword match is a plain substring test.
        /// </summary>
        private void Log(string _message)
        {
            if (GameConfig.IsDevConsoleEnabled() == false) return;
            if (s_debugLog == false) return;
            foreach (var keyWORD in excludeKeywords)
                if (_message.Contains(keyWORD))
                    return;
            DebugConsole.Log(GetType(), _message, gameObject, true, false, true);
        }
        private void LogWarning(string _message)
        {
            if (GameConfig.IsDevConsoleEnabled() == false) return;
            if (s_debugLog == false) return;
            foreach (var keyWORD in excludeKeywords)
                if (_message.Contains(keyWORD))
                    return;
            DebugConsole.LogWarning(GetType(), _message, gameObject, true, false, true);
        }
        private void LogError(string _message)
        {
            if (GameConfig.IsDevConsoleEnabled() == false) return;
            if (s_debugLog == false) return;
            foreach (var keyWORD in excludeKeywords)
                if (_message.Contains(keyWORD))
                    return;
            DebugConsole.LogError(GetType(), _message, gameObject, true, false, true);
        }
        /// <summary>
        /// Substrings that suppress a message in all three log helpers.
        /// </summary>
        [SerializeField] private string[] excludeKeywords = new string[0];
        #endregion

        #region DebugOptions
        [VInspector.Foldout("DEBUG OPTIONS")]
        private byte f_do;

        /// <summary>
        /// Last vertical wheel delta, shown in the inspector.
        /// </summary>
        [SerializeField] [MyBox.ReadOnly] private float scrollDelta;
        #endregion

        /// <summary>
        /// Rebuilds the list and sends setFocus the clicked row's index, or -1 for the placeholder.
        /// A null array makes the foreach throw.
        /// </summary>
        public void PopulateScrollViewList(string[] strings, System.Action<int> setFocus)
        {
            ClearScrollViewList();
            ResetScroll();
            // Row counter passed by ref, so each CreateButton places its row one row height below
            // the previous one.
            int t_pixelOffset = 0;
            foreach (var key in strings)
            {
                var buttonCopy = CreateButton(key, ref t_pixelOffset);
                // The index is looked up when the click happens, so it matches the button's
                // position in listButtons at that moment.
                buttonCopy.onClick.AddListener(() => setFocus(listButtons.IndexOf(buttonCopy)));
            }
            // An empty input still yields one row, which keeps the First()/Last() calls in the
            // navigation helpers valid.
            if (!listButtons.Any())
                CreateButton(NoResultsText, ref t_pixelOffset).onClick.AddListener(() => setFocus(-1));
            // Runs with wrapping off, so up from the first row and down from the last row go to
            // the configured outside selectables.
            ModifyButtonListNavigation(false, selectOnNavLeft, selectOnNavRight, firstItem_selectOnNavUp, lastItem_selectOnNavDown);
            InitializeAutoScrolling();
        }

        /// <summary>
        /// Same as the overload above, but selecting a row also calls inspect with that row's
        /// index. The scrollbar is reset immediately instead of through ResetScroll.
        /// </summary>
        public void PopulateScrollViewList(string[] strings, System.Action<int> setFocus, System.Action<int> inspect)
        {
            ClearScrollViewList();
            int t_pixelOffset = 0;
            foreach (var key in strings)
            {
                var buttonCopy = CreateButton(key, ref t_pixelOffset);
                buttonCopy.onClick.AddListener(() => setFocus(listButtons.IndexOf(buttonCopy)));
                // Right after Add, IndexOf gives the new button's last-slot index. That value is
                // fixed into the select callback. The placeholder row gets no inspect callback.
                AddEventTrigger_OnSelect(buttonCopy, inspect, listButtons.IndexOf(buttonCopy));
            }
            if (!listButtons.Any())
                CreateButton(NoResultsText, ref t_pixelOffset).onClick.AddListener(() => setFocus(-1));
            // Replaces each row's navigation outright, whereas the other overload builds on the
            // navigation each row already has.
            SetButtonListNavigation(false, selectOnNavLeft, selectOnNavRight, firstItem_selectOnNavUp, lastItem_selectOnNavDown);
            scrollbar.value = 1;
            InitializeAutoScrolling();
        }

        /// <summary>
        /// Reuses an existing EventTrigger and its Select entry when present, so repeated calls
        /// stack listeners in one entry. In the inspect overload, that entry holds both inspect and
        /// SetContentPos. A null callback is skipped when the event fires.
        /// </summary>
        private void AddEventTrigger_OnSelect(Selectable _selectable, System.Action<int> _onSelect, int _value)
        {
            EventTrigger t_eventTrigger = _selectable.gameObject.GetComponent<EventTrigger>();
            if (t_eventTrigger == null)
                t_eventTrigger = _selectable.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry t_entry = t_eventTrigger.triggers.Find(e => e.eventID == EventTriggerType.Select);
            if (t_entry == null)
            {
                t_entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.Select
                };
                t_eventTrigger.triggers.Add(t_entry);
            }
            t_entry.callback.AddListener((_) => _onSelect?.Invoke(_value));
        }

        /// <summary>
        /// Same Select-entry reuse as the int overload, carrying a float value.
        /// </summary>
        private void AddEventTrigger_OnSelect(Selectable _selectable, System.Action<float> _onSelect, float _value)
        {
            EventTrigger t_eventTrigger = _selectable.gameObject.GetComponent<EventTrigger>();
            if (t_eventTrigger == null)
                t_eventTrigger = _selectable.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry t_entry = t_eventTrigger.triggers.Find(e => e.eventID == EventTriggerType.Select);
            if (t_entry == null)
            {
                t_entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.Select
                };
                t_eventTrigger.triggers.Add(t_entry);
            }
            t_entry.callback.AddListener((_) => _onSelect?.Invoke(_value));
        }

        /// <summary>
        /// Same Select-entry reuse, used by InitializeAutoScrolling to pass each row's own
        /// RectTransform.
        /// </summary>
        private void AddEventTrigger_OnSelect(Selectable _selectable, System.Action<RectTransform> _onSelect, RectTransform _value)
        {
            EventTrigger t_eventTrigger = _selectable.gameObject.GetComponent<EventTrigger>();
            if (t_eventTrigger == null)
                t_eventTrigger = _selectable.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry t_entry = t_eventTrigger.triggers.Find(e => e.eventID == EventTriggerType.Select);
            if (t_entry == null)
            {
                t_entry = new EventTrigger.Entry
                {
                    eventID = EventTriggerType.Select
                };
                t_eventTrigger.triggers.Add(t_entry);
            }
            t_entry.callback.AddListener((_) => _onSelect?.Invoke(_value));
        }

        /// <summary>
        /// Walks backward so removing an item never shifts the ones still to visit. Unity's Destroy
        /// removes the objects at the end of the frame, not at once.
        /// </summary>
        private void ClearScrollViewList()
        {
            for (int i = listButtons.Count - 1; i >= 0; i--)
            {
                var button = listButtons[i];
                listButtons.Remove(button);
                Destroy(button.gameObject);
            }
        }

        [Unused]
        private void InitializeAutoScrolling_V1()
        {
            for (int i = 0; i < listButtons.Count; ++i)
            {
                int index = i;
                EventTrigger t_eventTrigger = listButtons[index].gameObject.AddComponent<EventTrigger>();
                EventTrigger.Entry t_entry = new EventTrigger.Entry();
                {
                    t_entry.eventID = EventTriggerType.Move;
                    t_entry.callback.AddListener((EventTriggerCall) =>
                    {
                        if (index < 2)
                        {
                            scrollbar.value = 1;
                            return;
                        }
                        if (index > listButtons.Count - 3)
                        {
                            scrollbar.value = 0;
                            return;
                        }
                        float t_offset = 1 - (float)index / listButtons.Count;
                        if (Mathf.Abs(t_offset - scrollbar.value) > 0.08f)
                        {
                            if (t_offset > scrollbar.value)
                            {
                                scrollbar.value += 1 / (float)listButtons.Count * 1.6f;
                                return;
                            }
                            scrollbar.value -= 1 / (float)listButtons.Count * 1.6f;
                        }
                    });
                }
                t_eventTrigger.triggers.Add(t_entry);
                EventTrigger.Entry t_entry2 = new EventTrigger.Entry();
                {
                    t_entry2.eventID = EventTriggerType.Scroll;
                    t_entry2.callback.AddListener(delegate (BaseEventData data)
                    {
                        float t_offset = ((PointerEventData)data).scrollDelta.y;
                        if (t_offset > 0) scrollbar.value += 1 / (float)listButtons.Count * 1.5f;
                        if (t_offset < 0) scrollbar.value -= 1 / (float)listButtons.Count * 1.5f;
                    });
                }
                t_eventTrigger.triggers.Add(t_entry2);
            }
        }

        /// <summary>
        /// Runs after navigation is set. It gives every row, the placeholder included, a Select
        /// listener that scrolls toward that row.
        /// </summary>
        private void InitializeAutoScrolling()
        {
            foreach (Button button in listButtons)
            {
                RectTransform t_rectTransform = button.GetComponent<RectTransform>();
                AddEventTrigger_OnSelect(button, SetContentPos, t_rectTransform);
            }
        }

        /// <summary>
        /// Works out a content y that brings the selected row to about mid-frame, then eases there.
        /// For example, with frame 400, autoScrollBounds 0.5, current content y 0 and row y -600,
        /// the target is 600-200=400. The difference 400 clamps to 1, which subtracts
        /// 400*0.5/2=100, giving 300. That is then clamped into 0..content height.
        /// </summary>
        public void SetContentPos(RectTransform _rect)
        {
            if (thisScrollRect == null) thisScrollRect= GetComponent<ScrollRect>();
            if (thisScrollRectTransform == null) thisScrollRectTransform = GetComponent<RectTransform>();

            //  cache vars
            float t_frameHeight = thisScrollRectTransform.rect.height;
            float t_rectAnchoredY = _rect.anchoredPosition.y;
            float t_contentAnchoredY_BEFORE = thisScrollRect.content.anchoredPosition.y;

            //  check bounds
            if (Mathf.Abs(t_contentAnchoredY_BEFORE) < 50f &&
                Mathf.Abs(t_rectAnchoredY) < t_frameHeight * autoScrollBounds)
                return;
            float contentPosY = -1 * (t_rectAnchoredY + t_frameHeight / 2);

            //  check for overshooting scroll potential
            float t_diff = contentPosY - t_contentAnchoredY_BEFORE;
            // Differences under a quarter frame (100 in the example) leave the content where it
            // is.
            if (Mathf.Abs(t_diff) < t_frameHeight / 4f)
                return;
            // For differences larger than 1 in size this yields just the sign, so the overshoot is
            // a fixed half of the bounds height in the scroll direction.
            float t_desiredOffset = Mathf.Clamp(t_diff, -1f, 1f);
            contentPosY -= t_desiredOffset * ((t_frameHeight * autoScrollBounds) / 2f);

            //  algorithm's done
            contentPosY = Mathf.Clamp(contentPosY, 0, thisScrollRect.content.rect.height);
            // Only one ease runs at a time. The newest target replaces any earlier one.
            if (lerpContentPosRT != null)
                StopCoroutine(lerpContentPosRT);
            lerpContentPosRT = StartCoroutine(LerpContentPos_RT(contentPosY));
        }

        /// <summary>
        /// Runs until about one second of deltaTime has accumulated. Each frame it moves the
        /// content y a fraction autoScrollLerp of the remaining gap (with 0.2, a gap of 100 goes
        /// 80, 64, 51...). How close it gets depends on how many frames fit in that second.
        /// </summary>
        private IEnumerator LerpContentPos_RT(float _value)
        {
            //  cache vars
            if (thisScrollRect == null) thisScrollRect = GetComponent<ScrollRect>();
            if (thisScrollRectTransform == null) thisScrollRectTransform = GetComponent<RectTransform>();
            for (float t_elapsed = 0f; t_elapsed < 1f; t_elapsed += Time.deltaTime)
            {
                float t_result = Mathf.Lerp(thisScrollRect.content.anchoredPosition.y, _value, autoScrollLerp);
                thisScrollRect.content.anchoredPosition = thisScrollRect.content.anchoredPosition.SetY(t_result);
                yield return null;
            }
        }

        /// <summary>
        /// Both sound hooks play their AudioSource from its start.
        /// </summary>
        public void SFXHover()
        {
            sfxHover.Play();
        }
        public void SFXConfirm()
        {
            sfxConfirm.Play();
        }

        /// <summary>
        /// Always adds a fresh EventTrigger component. Select and pointer enter play the hover
        /// sound, and submit and click play the confirm sound.
        /// </summary>
        private void AddEventTrigger_SFX(GameObject go)
        {
            EventTrigger eventTrigger = go.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Select;
            entry.callback.AddListener((BaseEventData call) =>
            {
                SFXHover();
            });
            eventTrigger.triggers.Add(entry);
            EventTrigger.Entry entry1 = new EventTrigger.Entry();
            entry1.eventID = EventTriggerType.PointerEnter;
            entry1.callback.AddListener((BaseEventData call) =>
            {
                SFXHover();
            });
            eventTrigger.triggers.Add(entry1);
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.Submit;
            entry2.callback.AddListener((BaseEventData call) =>
            {
                SFXConfirm();
            });
            eventTrigger.triggers.Add(entry2);
            EventTrigger.Entry entry3 = new EventTrigger.Entry();
            entry3.eventID = EventTriggerType.PointerClick;
            entry3.callback.AddListener((BaseEventData call) =>
            {
                SFXConfirm();
            });
            eventTrigger.triggers.Add(entry3);
        }

        /// <summary>
        /// Clones and activates the template, so an inactive template still yields visible rows.
        /// Rows are stacked down using the clone's own height: with pixelOffset1 20, height 40 and
        /// counter 2, y = -20-80 = -100. Null text becomes empty, and the counter is advanced for
        /// the caller.
        /// </summary>
        private Button CreateButton(string _text, ref int _pixelOffset)
        {
            var button = Instantiate(keyButtonPrefab, keyButtonPrefab.transform.parent);
            button.gameObject.SetActive(true);
            //  adjust for UI scrolling size
            RectTransform t_rectTransform = button.GetComponent<RectTransform>();
            t_rectTransform.anchoredPosition = (Vector2.down * pixelOffset1) + (Vector2.down * _pixelOffset * t_rectTransform.rect.height);
            _pixelOffset++;

            button.GetComponentInChildren<TextMeshProUGUI>().text = _text ?? "";
            listButtons.Add(button);
            return button;
        }

        /// <summary>
        /// Coroutines can only start on an active GameObject. So an active list sets the scrollbar
        /// after the current frame finishes, and an inactive one sets it at once.
        /// </summary>
        public void ResetScroll()
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ResetScroll_RT());
                return;
            }
            scrollbar.value = 1;
        }

        private IEnumerator ResetScroll_RT()
        {
            yield return new WaitForEndOfFrame();
            scrollbar.value = 1;
        }

        /// <summary>
        /// Without wrapping, up from the first row and down from the last row use the given
        /// selectables. With wrapping, they go to the last and first rows. For rows A B C D: A is
        /// up=outside/down=B, B is A/C, C is B/D, and D is C/outside. A single row is both first
        /// and last, and the second assignment sets it to up=forward, down=backward. An empty list
        /// makes First() throw.
        /// </summary>
        private void SetButtonListNavigation(bool _selectionUpDownWrapping, Selectable _selectOnLeft = null, Selectable _selectOnRight = null, Selectable _selectOnUp = null, Selectable _selectOnDown = null)
        {
            var t_forwardSelection = _selectionUpDownWrapping == true ? listButtons.Last() : _selectOnUp;
            var t_backwardSelection = _selectionUpDownWrapping == true ? listButtons.First() : _selectOnDown;

            //  initial button for list
            var t_button = listButtons.First();
            t_button.navigation = UIOps.NewNavigation(t_forwardSelection, listButtons.Count > 1 ? listButtons[1] : t_backwardSelection, _selectOnLeft, _selectOnRight);
            //  ending button for list
            t_button = listButtons.Last();
            t_button.navigation = UIOps.NewNavigation(listButtons.Count > 1 ? listButtons[listButtons.Count - 2] : t_forwardSelection, t_backwardSelection, _selectOnLeft, _selectOnRight);
            //  initializing each button's navigation
            for (int i = 1; i < listButtons.Count - 1; i++)
            {
                if (listButtons.Count < 2) break;
                t_button = listButtons[i];
                t_button.navigation = UIOps.NewNavigation(listButtons[i - 1], listButtons[i + 1], _selectOnLeft, _selectOnRight);
            }
        }

        /// <summary>
        /// Same up/down mapping as SetButtonListNavigation, but each row's current navigation is
        /// handed to UIOps.NewModifiedNavigation so that helper can build on it.
        /// </summary>
        private void ModifyButtonListNavigation(bool _selectionUpDownWrapping, Selectable _selectOnLeft = null, Selectable _selectOnRight = null, Selectable _selectOnUp = null, Selectable _selectOnDown = null)
        {
            var t_forwardSelection = _selectionUpDownWrapping == true ? listButtons.Last() : _selectOnUp;
            var t_backwardSelection = _selectionUpDownWrapping == true ? listButtons.First() : _selectOnDown;

            //  initial button for list
            var t_button = listButtons.First();
            t_button.navigation = UIOps.NewModifiedNavigation(listButtons.First().navigation, t_forwardSelection, listButtons.Count > 1 ? listButtons[1] : t_backwardSelection, _selectOnLeft, _selectOnRight);
            //  ending button for list
            t_button = listButtons.Last();
            t_button.navigation = UIOps.NewModifiedNavigation(listButtons.Last().navigation, listButtons.Count > 1 ? listButtons[listButtons.Count - 2] : t_forwardSelection, t_backwardSelection, _selectOnLeft, _selectOnRight);
            //  initializing each button's navigation
            for (int i = 1; i < listButtons.Count - 1; i++)
            {
                if (listButtons.Count < 2) break;
                t_button = listButtons[i];
                t_button.navigation = UIOps.NewModifiedNavigation(t_button.navigation, listButtons[i - 1], listButtons[i + 1], _selectOnLeft, _selectOnRight);
            }
        }

        [Unused]
        private void Input_MouseScroll()
        {

        }
        /// <summary>
        /// Turns the wheel delta into a scrollbar fraction. For example, delta 1 with sensitivity
        /// 20 and frame height 400 adds 0.05. Input is ignored while the ScrollRect is inactive.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            if (thisScrollRect == null) thisScrollRect = GetComponent<ScrollRect>();
            if (thisScrollRect.IsActive() == false) return;
            if (thisScrollRectTransform == null) thisScrollRectTransform = GetComponent<RectTransform>();

            scrollDelta = eventData.scrollDelta.y;
            float t_offset = scrollDelta * thisScrollRect.scrollSensitivity / thisScrollRectTransform.rect.height;
            // A running auto-scroll ease would otherwise keep pulling the content back against the
            // wheel.
            if (lerpContentPosRT != null)
                StopCoroutine(lerpContentPosRT);
            scrollbar.value += t_offset;
        }
        /// <summary>
        /// Entry point for EventTrigger or UnityEvent wiring that passes BaseEventData. The cast
        /// throws if the data is not pointer event data.
        /// </summary>
        [UnityEventCallback]
        public void OnScrollBED(BaseEventData eventData)
        {
            OnScroll((PointerEventData)eventData);
        }
    }
}
