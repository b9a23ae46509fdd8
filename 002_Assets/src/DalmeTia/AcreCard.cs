using System.Collections;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using XtraOps;
using XtraOps.Types;

namespace DalmeTia
{
    /// <summary>
    /// An acre of the online field. A player asks to flip (use) it, and after a flip to stand on it or
    /// double down; the server validates every request (<see cref="ValidateRequest_Use"/> ...), then each
    /// client plays the granted action (<see cref="RequestGranted_Use"/> ...). When the flip cinematic ends
    /// the server applies the card's effect to the match.
    /// </summary>
    public class AcreCard : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// Null is the field's default until a grant sets the real event.
        /// </summary>
        public enum AcreEvents : byte { Nothing, Redraw, FoundUtility, GameOver, Victory, Null }

        #region IInteractable
        [Header("IInteractable")]
        [SerializeField] private UseState _state;
        [Multiline, SerializeField] private string _desc = "";
        [SerializeField] private bool reportMissingTranslation = true;
        [SerializeField, Tooltip("Time spent being inspected.")] private byte focusState;
        [SerializeField] private GameObject highlight;

        public UseState State { get => _state; set => _state = value; }
        public string Desc { get => _desc; set => _desc = value; }
        public bool ReportMissingTranslation => reportMissingTranslation;

        /// <summary>The local player clicked this card: ask the server to flip it.</summary>
        public void Use()
        {
            // Checked here first so a denied click plays the deny sound at once; the request still
            // goes to the server for its own validation.
            if (!ValidateRequest_Use(GameLogic.Instance.LocalClientPlayerNumber))
            {
                CameraController.Instance.SFX_Deny();
                return;
            }
            GameLogic.Instance.FlipCard_ActionRequest_NTCRpc(Coordinates);
        }

        public string Inspect()
        {
            // Only a ready card takes focus; FixedUpdate counts focusState down, so 2 keeps it
            // focused for two fixed steps.
            if (State == UseState.Ready) focusState = 2;
            return Desc;
        }

        public void ForceFocusState() => focusState = 2;

        public void Enable()
        {
            _state = UseState.Ready;
            if (highlight != null) highlight.SetActive(true);
            if (ControllerNav != null) ControllerNav.enabled = true;
        }

        public void Disable()
        {
            _state = UseState.Inactive;
            if (highlight != null) highlight.SetActive(false);
            if (ControllerNav != null) ControllerNav.enabled = false;
        }

        [CachedResult] private ControllerNav controllerNav_c;
        /// <summary>
        /// Fetched once and cached; Unity's null check on a destroyed component makes it fetch
        /// again.
        /// </summary>
        public ControllerNav ControllerNav => controllerNav_c != null ? controllerNav_c : (controllerNav_c = GetComponent<ControllerNav>());
        #endregion

        #region Card
        [Header("AcreCard")]
        [SerializeField] private bool isOnFire;
        [SerializeField] private AcreEvents acreEvent = AcreEvents.Null;
        [SerializeField] private bool struckByHatchet;

        public UnityEvent OnFlip;

        public bool IsOnFire { get => isOnFire; set => isOnFire = value; }
        public AcreEvents AcreEvent => acreEvent;
        public void SetAcreEvent(AcreEvents _acreEvent) => acreEvent = _acreEvent;
        public bool StruckByHatchet { get => struckByHatchet; set => struckByHatchet = value; }

        public MatrixCoordinates Coordinates => GameLogic.Instance.MatrixCoordsOfAcreCard(this);
        public bool IsVictoryCard() => acreEvent == AcreEvents.Victory;
        /// <summary>A player's tower: it burns last on its side of the field, and its player is out once it burns.</summary>
        public bool IsTowerCard => IsVictoryCard() || acreEvent == AcreEvents.GameOver;
        public bool IsInGraveyard => GameLogic.Instance.GraveyardCards.Contains(this);
        public bool IsOnField => GameLogic.Instance.FieldCards.FlatIndexOf(this) > -1;
        public bool IsOpeningCard => IsOnField && GameLogic.Instance.IsOpeningCardCoords(Coordinates);
        /// <summary>A card of the middle row, shared by both sides of the table.</summary>
        public bool IsMutualCard => IsOnField && Coordinates.Row == GameLogic.Instance.FieldCards.GetLength(0) / 2;

        /// <summary>Number of burning cards next to this one (up, down, left, right).</summary>
        public int GetEndangeredLevel() => GetNeighbors().Count(card => card.IsOnFire);

        AcreCard[] GetNeighbors()
        {
            // Off the field there are no neighbors, so GetEndangeredLevel gives 0.
            if (!IsOnField) return new AcreCard[0];
            AcreCard[,] field = GameLogic.Instance.FieldCards;
            MatrixCoordinates c = Coordinates;
            // Cells past the field's bounds and empty (null) cells are dropped, so edge cards have
            // fewer neighbors and a tower there needs fewer fires.
            return new[] { (c.Row - 1, c.Column), (c.Row + 1, c.Column), (c.Row, c.Column - 1), (c.Row, c.Column + 1) }
                .Where(rc => rc.Item1 >= 0 && rc.Item1 < field.GetLength(0) && rc.Item2 >= 0 && rc.Item2 < field.GetLength(1))
                .Select(rc => field[rc.Item1, rc.Item2]).Where(card => card != null).ToArray();
        }

        /// <summary>The fire can reach this card: it opens the field, or a neighbor burns (a tower: every neighbor burns).</summary>
        public bool IsEndangered()
        {
            // A burning or off-field card is never endangered; an opening card always is while it
            // is not burning.
            if (IsOnFire || !IsOnField) return false;
            if (IsOpeningCard) return true;
            int level = GetEndangeredLevel();
            if (level < 1) return false;
            // A tower needs every existing neighbor burning: with 3 neighbors and 2 on fire it
            // stays out of reach. Edge and null cells are not counted as neighbors.
            if (IsTowerCard && level < GetNeighbors().Length) return false;
            return true;
        }

        public bool IsCardAllowedToFlip() => IsEndangered() && IsOwnedByCurrentPlayer();

        public bool IsOwnedByPlayerNumber(int _playerNumber) => GameLogic.Instance.GetFieldCardsWithinDomainOfPlayer(_playerNumber).Contains(this);
        public bool IsOwnedByCurrentPlayer() => IsOwnedByPlayerNumber(GameLogic.Instance.CurrentTurnPlayerNumber);
        /// <summary>
        /// Distinct collapses a team that owns the card through several players into one entry.
        /// </summary>
        public int[] GetAllTeamOwners() => GameLogic.Instance.AIPlayers.Where(ai => IsOwnedByPlayerNumber(ai.PlayerNumber)).Select(ai => ai.TeamNumber).Distinct().ToArray();
        public bool IsOwnedByTeamNumber(int _teamNumber) => GetAllTeamOwners().Contains(_teamNumber);
        public bool IsOwnedByCurrentTeam() => IsOwnedByTeamNumber(GameLogic.Instance.CurrentTeamNumber);

        /// <summary>A flip may be followed by a double down: not while already doubling down, not on towers or shared cards.</summary>
        public bool IsDoubleDownAllowed() => GameLogic.Instance.Rule_AllowDoublingDown && !GameLogic.Instance.IsDoublingDown && !IsTowerCard && !IsMutualCard;
        #endregion

        #region Requests
        string RequestLog(string _request, int _playerNumber) => $"P{_playerNumber}.AcreCard{Coordinates}.{_request}(): ";

        /// <summary>May this player flip this card now?</summary>
        public bool ValidateRequest_Use(int _playerNumber)
        {
            string log = RequestLog(nameof(ValidateRequest_Use), _playerNumber);
            // When off, every request passes without any of the checks below.
            if (!GameLogic.Instance.D_CL_RequireValidation) return true;
            if (!GameLogic.Instance.IsPlayersTurn(_playerNumber)) { Log($"{log}DENIED: Must be the player's turn!"); return false; }
            if (GameLogic.Instance.OngoingDoubleDownPrompt) { Log($"{log}DENIED: Stand or double down first!"); return false; }
            if (GameLogic.Instance.OngoingDelivery) { Log($"{log}DENIED: Cannot flip cards during a delivery!"); return false; }
            // The held utility is only known on this client, so this check applies only when the
            // local client validates its own request on its turn.
            if (Utility.HeldUtility != null && GameLogic.Instance.IsLocalClientsTurn() && GameLogic.Instance.LocalClientPlayerNumber == _playerNumber) { Log($"{log}DENIED: Hands are full!"); return false; }
            if (IsOnFire) { Log($"{log}DENIED: Card is already on fire!"); return false; }
            if (!IsOwnedByPlayerNumber(_playerNumber)) { Log($"{log}DENIED: Card is outside the player's side of the field!"); return false; }
            if (!IsEndangered()) { Log($"{log}DENIED: Card must be near a fire!"); return false; }
            return true;
        }

        /// <summary>May this player stand on this (just flipped) card?</summary>
        public bool ValidateRequest_Stand(int _playerNumber) => ValidateRequest_DoubleDownPrompt(nameof(ValidateRequest_Stand), _playerNumber);

        /// <summary>May this player double down on this (just flipped) card?</summary>
        public bool ValidateRequest_DoubleDown(int _playerNumber) => ValidateRequest_DoubleDownPrompt(nameof(ValidateRequest_DoubleDown), _playerNumber);

        bool ValidateRequest_DoubleDownPrompt(string _request, int _playerNumber)
        {
            string log = RequestLog(_request, _playerNumber);
            if (!GameLogic.Instance.D_CL_RequireValidation) return true;
            if (!GameLogic.Instance.IsPlayersTurn(_playerNumber)) { Log($"{log}DENIED: Must be the player's turn!"); return false; }
            if (!GameLogic.Instance.OngoingDoubleDownPrompt) { Log($"{log}DENIED: No double down was offered!"); return false; }
            if (GameLogic.Instance.MostRecentCardFlipped != this) { Log($"{log}DENIED: Not the card that was just flipped!"); return false; }
            return true;
        }

        [ServerOnly] public void AI_ActionRequest_TryUse(int _playerNumber)
        {
            NetworkOps.ThrowIfNotServer(nameof(AI_ActionRequest_TryUse));
            GameLogic.Instance.AI_FlipCard_ActionRequest_Server(Coordinates, _playerNumber);
        }

        [ServerOnly] public void AI_ActionRequest_TryStand(int _playerNumber)
        {
            NetworkOps.ThrowIfNotServer(nameof(AI_ActionRequest_TryStand));
            GameLogic.Instance.AI_StandCard_ActionRequest_Server(Coordinates, _playerNumber);
        }

        [ServerOnly] public void AI_ActionRequest_TryDoubleDown(int _playerNumber)
        {
            NetworkOps.ThrowIfNotServer(nameof(AI_ActionRequest_TryDoubleDown));
            GameLogic.Instance.AI_DoubleDownCard_ActionRequest_Server(Coordinates, _playerNumber);
        }

        /// <summary>The local player's answer to the double down prompt (the prompt's buttons call these).</summary>
        [UnityEventCallback] public void ActionRequest_TryStand()
        {
            if (ValidateRequest_Stand(GameLogic.Instance.LocalClientPlayerNumber))
                GameLogic.Instance.StandCard_ActionRequest_NTCRpc(Coordinates);
        }

        [UnityEventCallback] public void ActionRequest_TryDoubleDown()
        {
            if (ValidateRequest_DoubleDown(GameLogic.Instance.LocalClientPlayerNumber))
                GameLogic.Instance.DoubleDownCard_ActionRequest_NTCRpc(Coordinates);
        }

        /// <summary>Every client: the server granted the flip and tells what the card is.</summary>
        public void RequestGranted_Use(AcreEvents _acreEvent)
        {
            // Clients learn what the card is only from the server's grant, just before the flip
            // plays.
            SetAcreEvent(_acreEvent);
            // Inactive from the grant on, so the card cannot be used again while it flips.
            State = UseState.Inactive;
            CinematicFlip();
        }

        /// <summary>Every client: the player stands; the card's effect applies.</summary>
        public void RequestGranted_Stand()
        {
            // The buttons are hidden on every client, including where they were never shown.
            HideDoubleDownPrompt();
            GameLogic.Instance.EndDoubleDownPrompt();
            StartCoroutine(AfterGrant_RT(() => GameLogic.Instance.ExecuteCardEffect_Server(this)));
        }

        // The view goes back to the field, as after a flip without a prompt; the server goes on once it has finished granting the request (the next turn gives the input back).
        IEnumerator AfterGrant_RT(System.Action _server)
        {
            // Waits one frame before the view returns and the server goes on.
            yield return null;
            CameraController.Instance.LookAtField();
            if (NetworkOps.IsServer()) _server();
            isFlippingCinematicComplete = true;
        }

        /// <summary>Every client: the player doubles down and flips again; the two cards pay out together.</summary>
        public void RequestGranted_DoubleDown()
        {
            HideDoubleDownPrompt();
            GameLogic.Instance.EndDoubleDownPrompt();
            // Stores this card's event and hatchet flag before the turn passes, so the next flip
            // can pay out both cards together.
            GameLogic.Instance.SetDoubleDownCardInfo(acreEvent, struckByHatchet);
            StartCoroutine(AfterGrant_RT(() => GameLogic.Instance.NextTurn_Server(false)));
        }
        #endregion

        #region Cinematics
        [Header("Flipping")]
        [SerializeField] private float flipHeight = 0.1f;
        [SerializeField] private float animLerpSpeed = 0.25f;
        [SerializeField] private Vector3 animAddRotation = new Vector3(0, 0, 180f);
        [SerializeField] private int animframes = 40;
        [SerializeField] private int burnFrames = 50;
        [SerializeField, Tooltip("Camera will lerp to this position before the card flips over.")] private Vector3 flip_lookFromLocalPoint = new Vector3(0f, 1f, -0.5f);
        [SerializeField] private float fov = 70f;
        [SerializeField] private AudioSFX sfxCardFlip;
        [SerializeField] private GenericInteractable giDoubleDown;
        [SerializeField] private GenericInteractable giStand;
        [SerializeField] private Vector3 peer_lookFromLocalPoint = new Vector3(0f, 0.5f, -0.5f);
        [SerializeField] private Vector3 peeringRotation = new Vector3(-60f, 0, 0);

        /// <summary>True once the flip (and the answer to its double down prompt) has played out.</summary>
        public bool isFlippingCinematicComplete = true;
        public bool IsFlippingCinematicComplete => isFlippingCinematicComplete;
        public Vector3 Flip_lookFromLocalPoint => flip_lookFromLocalPoint;
        public Vector3 AnimAddRotation => animAddRotation;
        bool isPeering;
        public bool IsPeering => isPeering;

        /// <summary>The flip seen by every client: the camera looks at the card, the card turns over and catches fire.</summary>
        public void CinematicFlip() => StartCoroutine(CinematicFlip_RT(false));
        /// <summary>The card burns up where it lies (arson), then turns over.</summary>
        public void CinematicBurnFlip() => StartCoroutine(CinematicFlip_RT(true));

        IEnumerator CinematicFlip_RT(bool _burn)
        {
            isFlippingCinematicComplete = false;
            // Read once before any waiting, so whether a prompt follows depends on the state when
            // the flip began, even if doubling down changes during the cinematic.
            bool isDoubleDownAllowed = IsDoubleDownAllowed();
            // Stand and double down requests are only accepted for the card recorded here, so this
            // must be set before the prompt can appear.
            GameLogic.Instance.SetMostRecentCardFlipped(this);

            CameraController.Instance.LookAtPoint(transform.position, transform.position + transform.TransformDirection(flip_lookFromLocalPoint), fov);
            // Half the camera wait, by integer division: 30 ticks gives 15 fixed steps before the
            // card moves.
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks / 2; i++) yield return YieldOps.FixedUpdate;

            // Set before the card lifts, so from here ValidateRequest_Use denies this card and its
            // neighbors count it as burning.
            isOnFire = true;
            OnFlip?.Invoke();
            SFXSourcePool.Instance.SpawnSFX(transform.position, sfxCardFlip);
            Vector3 initialPos = transform.position;
            Vector3 targetPos = initialPos + Vector3.up * flipHeight;
            Quaternion targetRot = transform.rotation * Quaternion.Euler(animAddRotation);
            int frames = _burn ? burnFrames : animframes;
            // Half the frames lift and turn, half settle: 40 frames gives 20 steps each, and an
            // odd count drops one step. Each step closes 25% of the remaining gap, so 20 steps
            // leave about 0.3% of it.
            for (int i = 0; i < frames / 2; i++)
            {
                transform.position = Vector3.Lerp(transform.position, targetPos, animLerpSpeed);
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, animLerpSpeed);
                yield return YieldOps.FixedUpdate;
            }
            // The lerp never reaches the target exactly, so the rotation is snapped before
            // settling.
            transform.rotation = targetRot;
            for (int i = 0; i < frames / 2; i++)
            {
                transform.position = Vector3.Lerp(transform.position, initialPos, animLerpSpeed);
                yield return YieldOps.FixedUpdate;
            }
            // Snapped for the same reason, so the card ends exactly where it started.
            transform.position = initialPos;
            if (ForestFireManager.Instance != null) ForestFireManager.Instance.StartFireAtFlatIndex(GameLogic.Instance.FieldCards.FlatIndexOf(this));
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) yield return YieldOps.FixedUpdate;

            // A card struck by the hatchet never offers the prompt, even where doubling down would
            // be allowed.
            if (isDoubleDownAllowed && !struckByHatchet)
            {
                PromptDoubleDown();
                // Leaves isFlippingCinematicComplete false; AfterGrant_RT sets it once the player
                // stands or doubles down, and the effect waits for that answer.
                yield break;
            }
            if (!GameLogic.Instance.IsDoublingDown) CameraController.Instance.LookAtField();
            // Only the server applies the effect; the other clients only play the visuals.
            if (NetworkOps.IsServer()) GameLogic.Instance.ExecuteCardEffect_Server(this);
            isFlippingCinematicComplete = true;
        }

        /// <summary>Offers the current player to stand or double down; the AI answers on the server.</summary>
        void PromptDoubleDown()
        {
            GameLogic.Instance.BeginDoubleDownPrompt();
            // Only the server sets this, for the client of the current turn player.
            if (NetworkOps.IsServer()) GameLogic.Instance.SetClientInputState(GameLogic.Instance.CurrentTurnClientId, true);   // the server takes the answer of the current player (the CPU's, or a player's on any client)
            if (GameLogic.Instance.IsCurrentPlayerAIPlayer())
            {
                // Only the server drives the AI's answer; clients stop here and wait for the
                // granted request.
                if (!NetworkOps.IsServer()) return;
                GameLogic.Instance.GetCurrentAIPlayer().HandleDoubleDown();
                return;
            }
            // Only the client whose turn it is sees the stand and double down buttons.
            if (!GameLogic.Instance.IsLocalClientsTurn()) return;
            foreach (GenericInteractable gi in new[] { giDoubleDown, giStand }.Where(gi => gi != null))
            {
                gi.gameObject.SetActive(true);
                gi.State = UseState.Ready;
            }
            // The local client's input is enabled only once its own buttons are showing.
            GameLogic.Instance.SetClientInputState(GameLogic.Instance.LocalClientId, true);
        }

        void HideDoubleDownPrompt()
        {
            foreach (GenericInteractable gi in new[] { giDoubleDown, giStand }.Where(gi => gi != null))
                gi.gameObject.SetActive(false);
        }

        /// <summary>Takes the card off the fire (water): it turns face down again.</summary>
        public void WasUnflipped()
        {
            SFXSourcePool.Instance.SpawnSFX(transform.position, sfxCardFlip);
            isOnFire = false;
            struckByHatchet = false;
            if (ForestFireManager.Instance != null && IsOnField) ForestFireManager.Instance.StopFireAtFlatIndex(GameLogic.Instance.FieldCards.FlatIndexOf(this));
        }

        /// <summary>The spyglass: the card is lifted to peek at it, then laid back.</summary>
        public void CinematicPeer() => StartCoroutine(CinematicPeer_RT());

        IEnumerator CinematicPeer_RT()
        {
            isPeering = true;
            CameraController.Instance.LookAtPoint(transform.position, transform.position + transform.TransformDirection(peer_lookFromLocalPoint), 60f);
            Vector3 initialPosition = transform.position;
            Quaternion initialRotation = transform.rotation;
            Quaternion peekRotation = initialRotation * Quaternion.Euler(peeringRotation);
            // 25 steps at 25% each leave about 0.075% of the turn, which the snap below removes.
            for (int i = 0; i < 25; i++)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, peekRotation, 0.25f);
                yield return YieldOps.FixedUpdate;
            }
            for (int i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++) yield return YieldOps.FixedUpdate;
            for (int i = 0; i < 25; i++)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, initialRotation, 0.25f);
                yield return YieldOps.FixedUpdate;
            }
            // Position and rotation are restored exactly, whatever the lerps left.
            transform.position = initialPosition;
            transform.rotation = initialRotation;
            CameraController.Instance.LookAtField();
            isPeering = false;
        }
        #endregion

        void FixedUpdate()
        {
            // The guard stops the byte at 0 instead of wrapping to 255.
            if (focusState > 0) focusState--;
        }

        void Log(string _message)
        {
            // Logging happens only while the dev console is enabled.
            if (!GameConfig.IsDevConsoleEnabled()) return;
            DebugConsole.Log(GetType(), _message, gameObject);
        }
    }
}
