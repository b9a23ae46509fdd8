// Stand-in for the Input System's PlayerInput (the package is not available here). While enabled it
// enables its action map (the default map, else the first) and, with InvokeUnityEvents (the default),
// hands each action step to the ActionEvent of that action (where the project's Input_*(CallbackContext)
// handlers are added). Assigning `actions` makes one ActionEvent per action, as the package's inspector
// does. The other notification behaviours (messages, C# events) are not stood in for.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum PlayerNotifications { SendMessages, BroadcastMessages, InvokeUnityEvents, InvokeCSharpEvents }

    public class PlayerInput : MonoBehaviour
    {
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            public ActionEvent() { }
            public ActionEvent(InputAction action) { actionId = action.id.ToString(); actionName = action.ToString(); }
            public string actionId { get; private set; }
            public string actionName { get; private set; }
        }

        InputActionAsset actionsValue;
        InputActionMap currentMap;
        ActionEvent[] events = new ActionEvent[0];
        bool listening;

        public PlayerNotifications notificationBehavior { get; set; } = PlayerNotifications.InvokeUnityEvents;
        public string defaultActionMap { get; set; }
        public ReadOnlyArray<ActionEvent> actionEvents => events;

        public InputActionAsset actions
        {
            set
            {
                bool was = listening;
                Stop();
                actionsValue = value;
                currentMap = null;
                events = value == null ? new ActionEvent[0]
                    : value.Select(a => events.FirstOrDefault(e => e.actionId == a.id.ToString()) ?? new ActionEvent(a)).ToArray();
                if (was) Listen();
            }
        }

        void Listen()
        {
            if (actionsValue == null) return;
            currentMap ??= (defaultActionMap != null ? actionsValue.FindActionMap(defaultActionMap) : null) ?? actionsValue.actionMaps.FirstOrDefault();
            if (currentMap == null) return;
            foreach (var a in currentMap) { a.started += Trigger; a.performed += Trigger; a.canceled += Trigger; }
            currentMap.Enable();
            listening = true;
        }
        void Stop()
        {
            if (!listening) return;
            listening = false;
            foreach (var a in currentMap) { a.started -= Trigger; a.performed -= Trigger; a.canceled -= Trigger; }
            currentMap.Disable();
        }
        void Trigger(InputAction.CallbackContext context)
        {
            if (notificationBehavior == PlayerNotifications.InvokeUnityEvents)
                events.FirstOrDefault(e => e.actionId == context.action.id.ToString())?.Invoke(context);
        }

        void OnEnable() => Listen();
        void OnDisable() => Stop();
    }
}
