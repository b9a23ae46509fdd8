// Stand-in for the Input System's PlayerInput (the package is not available here). While enabled it
// enables its current action map (the default map, else the first) and hands each action step on: with
// InvokeUnityEvents to the ActionEvent of that action (where the project's Input_*(CallbackContext)
// handlers are added), with InvokeCSharpEvents to onActionTriggered. Assigning `actions` makes one
// ActionEvent per action, as the package's inspector does. Message-sending behaviours are not stood in for.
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
        public event Action<InputAction.CallbackContext> onActionTriggered;
        public ReadOnlyArray<ActionEvent> actionEvents { get => events; set => events = value.ToArray(); }

        public InputActionAsset actions
        {
            get => actionsValue;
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
        public InputActionMap currentActionMap
        {
            get => currentMap;
            set
            {
                bool was = listening;
                Stop();
                currentMap = value;
                if (was) Listen();
            }
        }
        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = actionsValue?.FindActionMap(mapNameOrId);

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
            else if (notificationBehavior == PlayerNotifications.InvokeCSharpEvents)
                onActionTriggered?.Invoke(context);
        }

        void OnEnable() => Listen();
        void OnDisable() => Stop();
    }
}
