using System;
using System.Collections;
using System.Linq;
using BraleDor;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using VInspector;
using XtraOps;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using MusicManager = ZaltaTix.MusicManager;
#endif
using Time = UnityEngine.Time;

namespace ZaltaTix
{
    public partial class TutorialSequence : MonoBehaviour
    {
        IEnumerator DeckCut_Sequence_RT()
        {
            Destroy(tableTrigger);

            prop_tableDeck.SetActive(true);

            _ = SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position,
                deckPutdownSFX);

            for (var i = 0; i < 75; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }

            otherCinematicRig.PlayAnimation(3);
            yield return YieldOps.FixedUpdate;

            while (!otherCinematicRig.IsCurrentClipFinished())
                yield return YieldOps.FixedUpdate;

            otherCinematicRig.PlayAnimation(4);

            for (var i = 0; i < 25; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }

            if (s_EventFlag_DeckCutDialogue is false)
            {
                NewPlayerController.Instance.LookAtField();

                dialogueInstance.SayHashed(Dialogue.DialogueHash._D710216E);

                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;
            }

            s_EventFlag_DeckCutDialogue = true;

            NewPlayerController.Instance.LookAtPoint(
                prop_tableDeck.transform.position,
                prop_tableDeck.transform.position + tableDeck_LookFromPoint,
                70f
            );
            prop_tableDeck.GetComponent<GenericInteractable>().Use();

            otherCinematicRig.PlayAnimation(5);

            yield return YieldOps.FixedUpdate;

            while (!otherCinematicRig.IsCurrentClipFinished())
                yield return YieldOps.FixedUpdate;

            otherCinematicRig.PlayAnimation(0);
            NewPlayerController.Instance.SetInputState_UseOnly();
        }

        [UnityEventCallback]
        public void DeckDiscarded_Sequence()
        {
            _ = StartCoroutine(DeckDiscarded_RT());
        }

        IEnumerator DeckDiscarded_RT()
        {
            // Throw away the initial card stack after a single draw.
            if (tableTrigger != null)
                Destroy(tableTrigger);

            // Wait until player puts back the first card.
            while (Utility.HeldUtility != null)
                yield return YieldOps.FixedUpdate;

            for (var i = 0; i < 75; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.LookAtField();

            for (var i = 0; i < GameLogic.Instance.CameraLookAwaitTicks; i++)
                yield return YieldOps.FixedUpdate;

            Dialogue.Instance.SayTimeoutHashed(Dialogue.DialogueHash._CF8C5555, 50);

            while (Dialogue.Instance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            yield return YieldOps.FixedUpdate;

            yield return StartCoroutine(HostDealsCards_RT());

            _ = StartCoroutine(OpenTheGame_Sequence_RT());
        }

        [UnityEventCallback]
        public void CutShuffle_Sequence()
        {
            _ = StartCoroutine(CutShuffle_Sequence_RT());
        }

        IEnumerator CutShuffle_Sequence_RT()
        {
            prop_tableDeck.GetComponent<Collider>().enabled = false;

            _ = SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position,
                cardSlideSFX);
            var initialPos = prop_tableDeck.transform.position;

            for (var i = 0; i < 30; i++)
            {
                prop_tableDeck.transform.position = Vector3.Lerp(
                    prop_tableDeck.transform.position,
                    initialPos + -transform.right * stackSpread,
                    0.25f
                );

                yield return YieldOps.FixedUpdate;
            }

            _ = SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position,
                cardCutSFX);

            while (timeout < shuffleTimeout)
            {
                HandleStackPosition();
                if (shuffleCount > 2)
                {
                    timeout++;
                    if (btn_cutShuffleDone.activeInHierarchy is false)
                        btn_cutShuffleDone.SetActive(true);
                }

                yield return YieldOps.FixedUpdate;
            }

            NewPlayerController.Instance.LookAtField();
            btn_cutShuffleDone.SetActive(false);

            for (var i = 0; i < 60; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }

            otherCinematicRig.PlayAnimation(6);
            yield return YieldOps.FixedUpdate;

            while (!otherCinematicRig.IsCurrentClipFinished())
            {
                HandleStackCollection();
                yield return null;
            }
            otherCinematicRig.PlayAnimation(0);

            prop_tableDeck.SetActive(false);

            if (s_EventFlag_CutShuffleDialogue is false)
            {
                NewPlayerController.Instance.LookAtField();

                dialogueInstance.SayHashed(Dialogue.DialogueHash._37FEB0B2);

                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;
            }

            s_EventFlag_CutShuffleDialogue = true;
            

            yield return StartCoroutine(HostDealsCards_RT());

            if (shuffleCount < 5)
            {
                _ = StartCoroutine(Rules_Sequence_RT());
            }
            else
            {
                _ = StartCoroutine(OpenTheGame_Sequence_RT());
            }
        }

        [UnityEventCallback]
        public void CutShuffle_Done()
        {
            timeout = shuffleTimeout;
        }

        IEnumerator HostDealsCards_RT()
        {
            otherCinematicRig.PlayAnimation(7);
            yield return YieldOps.FixedUpdate;

            while (otherCinematicRig.Animator.GetCurrentFrame() < 75)
                yield return null;

            _ = StartCoroutine(DealCards_RT());
            _ = SFXSourcePool.Instance.SpawnSFX(prop_tableDeck.transform.position,
                cardRiffleSFX);

            GameLogic.Instance
                .FieldCards.GetElementAtFlatIndex(GameLogic.Instance.FieldCards.Length / 2);

            while (!otherCinematicRig.IsCurrentClipFinished())
                yield return null;

            otherCinematicRig.PlayAnimation(0);

            for (var i = 0; i < 50; i++)
                yield return YieldOps.FixedUpdate;
        }

        IEnumerator OpenTheGame_Sequence_RT()
        {
            var field = GameLogic.Instance.FieldCards.FlattenArray();
            var totalFieldCards = field.Length;

            var utilityCardsOnField = 26;
            var redrawCardsOnField = 13;

            field.Where(card =>
                    card.AcreEvent is AcreCard.AcreEvents.GameOver or AcreCard.AcreEvents.Victory)
                .Count();

            if (s_EventFlag_CardCountDialogue is false)
            {
                yield return YieldOps.FixedUpdate;

                dialogueInstance.SetCurrentTextColor(Color.red);
                dialogueInstance._AppendTimeout($" {utilityCardsOnField} ", 0);
                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;

                dialogueInstance.SetCurrentTextColor(Color.white);
                dialogueInstance.AppendTimeoutHashed(Dialogue.DialogueHash._1EB99AA0, 30);
                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;

                yield return YieldOps.FixedUpdate;

                dialogueInstance.SetCurrentTextColor(Color.red);
                dialogueInstance._AppendTimeout($" {redrawCardsOnField} ", 0);
                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;

                dialogueInstance.SetCurrentTextColor(Color.white);
                dialogueInstance.AppendTimeoutHashed(Dialogue.DialogueHash._B513A1E8, 30);
                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;

                yield return YieldOps.FixedUpdate;

                dialogueInstance._AppendTimeout("\n", 0);
                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;

                dialogueInstance.AppendHashed(Dialogue.DialogueHash._26551333);
                while (dialogueInstance.IsSpeaking)
                    yield return YieldOps.FixedUpdate;

                yield return YieldOps.FixedUpdate;
            }

            s_EventFlag_CardCountDialogue = true;
            

            Dialogue.Instance.Clear();
            dialogueInstance.AppendTimeoutHashed(Dialogue.DialogueHash._EDEB5D35, 50);
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            Dialogue.Instance.Clear();
            dialogueInstance.AppendHashed(Dialogue.DialogueHash._880779BF);
            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            Dialogue.Instance.Clear();
            Dialogue.Instance.ForceClose();

            _ = SFXSourcePool.Instance.SpawnSFX(radioLightRef.transform.position, sfxRadioCut);
            radioLightRef.SetActive(false);

            for (var i = 0; i < 50; i++)
                yield return YieldOps.FixedUpdate;

            GameLogic.Instance.InitializeTurnIndicator("-OPEN THE GAME-");

            for (var i = 0; i < 50; i++)
                yield return YieldOps.FixedUpdate;

            NewPlayerController.Instance.SetInputState_All();

            // Wait for music to start playing from the HostClickFire object.
            while (MusicManager.Instance.MusicAudioSource.isPlaying is false)
                yield return YieldOps.FixedUpdate;

            uncannyMusic.Stop();

            s_EventFlag_TutorialPassed = true;
        }

        IEnumerator Rules_Sequence_RT()
        {
            yield return TutorialNarrative_Sequence();
        }

        [Unused]
        IEnumerator Rules_Sequence_RT_V1()
        {
            yield return null;
        }

        public void CardHighlightRoutine(params AcreCard[] _acreCards)
        {
            if (highlightRoutine is not null)
                StopCoroutine(highlightRoutine);

            highlightRoutine = StartCoroutine(CardHighlight_RT(_acreCards));
        }

        IEnumerator CardHighlight_RT(AcreCard[] _acreCards)
        {
            while (true)
            {
                foreach (var card in _acreCards)
                    card.ForceFocusState();

                yield return YieldOps.FixedUpdate;
            }
            // ReSharper disable once IteratorNeverReturns
        }

        public void GenericInteractableHighlight(params GenericInteractable[] _genericInteractables)
        {
            if (highlightRoutine is not null)
                StopCoroutine(highlightRoutine);

            highlightRoutine = StartCoroutine(GenericInteractableHighlight_RT(_genericInteractables));
        }

        IEnumerator GenericInteractableHighlight_RT(GenericInteractable[] _genericInteractables)
        {
            while (true)
            {
                foreach (var card in _genericInteractables)
                    card.ForceFocusState();

                yield return YieldOps.FixedUpdate;
            }
            // ReSharper disable once IteratorNeverReturns
        }

        Vector3[] GetStackPositions()
        {
            var positions = new Vector3[cardStacks.Length];

            for (var i = 0; i < cardStacks.Length; i++)
                positions[i]
                    = prop_tableDeck.transform.position
                      + prop_tableDeck.transform.right * stackSpread * i;

            return positions;
        }

        void HandleStackPosition()
        {
            var stackPositions = GetStackPositions();

            for (var i = 0; i < cardStacks.Length; i++)
            {
                var t = cardStacks[i];

                if (t == currentlyHeldStack)
                    continue;

                t.transform.position =
                    Vector3.Lerp(t.transform.position, stackPositions[i], 0.25f);
            }
        }

        void InsertStackAtNearestPosition(GameObject _go)
        {
            var pastPositions = (GameObject[]) cardStacks.Clone();

            var gridPositions = GetStackPositions();
            var nearestPosition = gridPositions.ClosestPointTo(_go.transform.position);
            var nearestPositionIndex = gridPositions.IndexOf(nearestPosition);

            cardStacks.MoveElementToIndex(_go, nearestPositionIndex);

            gridPositions[nearestPositionIndex].DrawBoxForTime(
                Vector3.one * 0.05f,
                Quaternion.identity,
                Color.magenta,
                5f
            );

            // shuffles
            if (cardStacks.AreArraysEqual(pastPositions) is false)
                shuffleCount++;
        }

        [UnityEventCallback]
        public void GrabStack(GameObject _go)
        {
            _ = StartCoroutine(GrabStack_RT(_go));
        }

        IEnumerator GrabStack_RT(GameObject _go)
        {
            _ = SFXSourcePool.Instance.SpawnSFX(_go.transform.position, deckPickupSFX);

            foreach (var t in cardStacks)
                t.GetComponent<BoxCollider>().enabled = false;

            var tableHitPosition = _go.transform.position;

            while (NewPlayerController.Instance.IsInputtingClick())
            {
                timeout = 0;

                if (TryGetCursorTablePosition(out tableHitPosition))
                    _go.transform.position = tableHitPosition + _go.transform.up * stackLiftHeight;

                yield return YieldOps.FixedUpdate;
            }

            // Serves to determine where the deck should be dropped within the collection.
            InsertStackAtNearestPosition(_go);

            foreach (var t in cardStacks)
                t.GetComponent<BoxCollider>().enabled = true;

            _ = SFXSourcePool.Instance.SpawnSFX(_go.transform.position, deckPutdownSFX);
        }

        void HandleStackCollection()
        {
            var currentFrame = otherCinematicRig.Animator.GetCurrentFrame();

            for (var i = 0; i < cardStacks.Length; i++)
            {
                // ReSharper disable once UnusedVariable
                var currentStack = cardStacks[i];

                if (currentFrame >= collectStackOnFrames[i])
                    cardStacks[i].SetActive(false);
            }
        }

        bool TryGetCursorTablePosition(out Vector3 _tablePosition)
        {
            _tablePosition = Vector3.zero;

            var ray = NewPlayerController.Instance.GetCameraRayToCursorPosition();

            if (Physics.Raycast(ray,
                    out var hitInfo,
                    float.PositiveInfinity,
                    -5,
                    QueryTriggerInteraction.Ignore) is false)
                return false;

            if (hitInfo.collider == null)
                return false;

            if (hitInfo.collider != tableCollider)
                return false;

            _tablePosition = hitInfo.point;
            return true;
        }

        IEnumerator DealCards_RT()
        {
            GameLogic.Instance.Setup();

            for (int i = 0; i < GameLogic.Instance.FieldCards.Length; i++)
                GameLogic.Instance.FieldCards.GetElementAtFlatIndex(i)
                    .gameObject.SetActive(false);

            var graveyardCards = GameLogic.Instance.GetGraveyardCards();

            foreach (AcreCard acreCard in graveyardCards)
            {
                acreCard.gameObject.SetActive(false);
            }

            var acreCardColumns = GameLogic.Instance.FieldCards
                .GetColumns()
                .Reverse().ToArray();
            var currentFrameQueue = 0;

            while (currentFrameQueue < acreCardColumns.Length)
            {
                // ReSharper disable once UnusedVariable
                var currentAcreColumn = acreCardColumns[currentFrameQueue];
                var currentFrame = otherCinematicRig.Animator.GetCurrentFrame();

                if (currentFrame >= dealStackOnFrames[currentFrameQueue])
                {
                    _ = StartCoroutine(DealColumn_RT(acreCardColumns[currentFrameQueue]));

                    // When should the column card start dealing?
                    if (currentFrameQueue < 1)
                        _ = StartCoroutine(DealGraveyard_RT(
                            GameLogic.Instance.GetGraveyardCards(),
                            acreCardColumns[currentFrameQueue].Last().transform.position
                        ));
                    currentFrameQueue++;
                }

                yield return null;
            }
        }

        IEnumerator DealColumn_RT(AcreCard[] _acreCardColumn)
        {
            var topPosition = _acreCardColumn.Last().transform.position;
            var cardPositions = _acreCardColumn.Select(card => card.transform.position).ToArray();

            foreach (var t in _acreCardColumn)
            {
                t.transform.position       = topPosition;
                t.gameObject.SetActive(true);
            }

            for (var i = 0; i < 30; i++)
            {
                for (var j = 0; j < _acreCardColumn.Length; j++)
                {
                    var currentCard = _acreCardColumn[j];
                    currentCard.transform.position
                        = Vector3.Lerp(currentCard.transform.position, cardPositions[j], 0.25f);
                }

                yield return YieldOps.FixedUpdate;
            }

            for (var j = 0; j < _acreCardColumn.Length; j++)
            {
                var currentCard = _acreCardColumn[j];
                currentCard.transform.position = cardPositions[j];
            }
        }

        // graveyard cards deal starting at a particular deal
        IEnumerator DealGraveyard_RT(AcreCard[] _graveyard, Vector3 _startPosition)
        {
            var cardPositions = _graveyard.Select(card => card.transform.position).ToArray();

            foreach (var card in _graveyard)
            {
                card.transform.position = _startPosition;
                card.gameObject.SetActive(true);
            }

            for (var i = 0; i < 30; i++)
            {
                for (var j = 0; j < _graveyard.Length; j++)
                {
                    // ReSharper disable once UseDestructuringDeclaration
                    var currentCard = _graveyard[j];
                    currentCard.transform.position
                        = Vector3.Lerp(currentCard.transform.position, cardPositions[j], 0.25f);
                }

                yield return YieldOps.FixedUpdate;
            }

            for (var j = 0; j < _graveyard.Length; j++)
            {
                var currentCard = _graveyard[j];
                currentCard.transform.position = cardPositions[j];
            }
        }

        bool ShouldOpenShop()
        {
            if (shopDeck == null)
                return false;

            return shopDeck.ShouldOpenShop();
        }

        [Cutscene("Event_ShopDeck", "The Host allows the player to buy utilities.")]
        static void Event_ShopDeck()
        {
            try
            {
                Instance.shopDeck.gameObject.SetActive(true);
                Instance.shopDeck.OpenShop();
            }
            catch (Exception ex)
            {
                DebugConsole.LogError<TutorialSequence>($"[ERROR] {ex}");
            }
        }

        [Foldout("Normal Music Sequence")]
        [UnityEventCallback]
        public void CheckFireMusicSequence()
        {
            if (GameLogic.Instance.GameSet)
                return;

            if (MusicManager.Instance.MusicAudioSource.isPlaying)
                return;

            if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
            {
                _ = StartCoroutine(PityMusic_Sequence_RT());
                return;
            }

            _ = StartCoroutine(FireMusic_Sequence_RT());
        }

        IEnumerator FireMusic_Sequence_RT()
        {
            MusicManager.Instance.EnqueueTrack(
                "openTheGame", 0f, false,
                MusicManager.Instance.GetTrackLength("openTheGame") - Time.deltaTime,
                MusicManager.Instance.GetTrackLength("openTheGame"), false, false, 0
            );

            // ReSharper disable once UnusedVariable
            for (var i = 0; i < 60; i++)
                yield return YieldOps.FixedUpdate;

            MusicManager.Instance.ForceLoop();
        }

        IEnumerator PityMusic_Sequence_RT()
        {
            MusicManager.Instance.EnqueueTrack("pity", 0f, false, 0f, MusicManager.Instance.GetTrackLength("pity"), true, false, 0);
            yield break;
        }

        public AudioSource SirenMusic => sirenMusic;

        [UnityEventCallback]
        public void CheckSirenMusicSequence()
        {
            if (GameLogic.Instance.GameSet)
                return;

            if (Instance.SirenMusic.isPlaying)
                return;

            if (GameLogic.Instance.GetBurnedCardCount()
                < GameLogic.Instance.FieldCards.Length * triggerSirenAtBurnedCardRatio)
                return;

            if (AnyOngoingSequence)
                return;

            Instance.SirenMusic.Play();

            if (GameLogic.Instance.CurrentDifficulty == GameLogic.Difficulty.Pity)
                return;

            if (s_EventFlag_SirenDialogue is false)
                _ = StartCoroutine(Siren_Sequence_RT());
        }

        IEnumerator Siren_Sequence_RT()
        {
            DeclareOngoingSequence(nameof(Siren_Sequence_RT));

            Instance.SirenMusic.Play();

            GameLogic.Instance.IsTurnStalled = true;
            while (GameLogic.Instance.IsPlayersTurn())
                yield return YieldOps.FixedUpdate;

            NewPlayerController.Instance.LookAtField();

            NewPlayerController.Instance.PPVolume.profile.TryGet(out UnityEngine.Rendering.Universal.Vignette
                vignette);

            vignette.active = true;
            vignette.intensity.value = 0.00f;

            Instance.SirenMusic.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXIsolated;

            var musicInitialVol = 0f;
            var sfxDiegeticInitialVol = 0f;
            var sfxNondiegeticInitialVol = 0f;

            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("music.Volume",
                out musicInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxDiegetic.Volume",
                out sfxDiegeticInitialVol);
            SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.GetFloat("sfxNondiegetic.Volume",
                out sfxNondiegeticInitialVol);

            const float pinchTime = 1f;

            for (var i = 0; i < 120; i++)
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume",
                    Mathf.Lerp(musicInitialVol, -80f, i / 119f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume",
                    Mathf.Lerp(sfxDiegeticInitialVol, -80f, i / 119f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxNondiegetic.Volume",
                    Mathf.Lerp(sfxNondiegeticInitialVol, -80f, i / 119f));

                vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, 0.25f, i / 119f);

                yield return YieldOps.FixedUpdate;
            }

            vignette.intensity.value = 0.25f;

            var asyncTaskLoadSFX = sfxEAS.LoadAudioClip_Async(pinchTime);
            while (asyncTaskLoadSFX.Status.IsCompleted() is false)
                yield return null;

            asyncTaskLoadSFX = sfxStab3.LoadAudioClip_Async(pinchTime);
            while (asyncTaskLoadSFX.Status.IsCompleted() is false)
                yield return null;

            var as_eas = SFXSourcePool.Instance.SpawnSFX(
                NewPlayerController.Instance.transform.position, sfxEAS);

            for (var i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }

            Dialogue.Instance.SpeechSFX.outputAudioMixerGroup =
                SFXSourcePool.Instance.AMG_SFXIsolated;
            dialogueInstance.SayHashed(Dialogue.DialogueHash._82840E72);

            while (dialogueInstance.IsSpeaking)
                yield return YieldOps.FixedUpdate;

            Dialogue.Instance.SpeechSFX.outputAudioMixerGroup =
                SFXSourcePool.Instance.AMG_SFXDiegetic;

            yield return YieldOps.FixedUpdate;

            for (var i = 0; i < 50; i++)
            {
                NewPlayerController.Instance.SetInputState_None();
                yield return YieldOps.FixedUpdate;
            }

            for (var i = 0; i < 60; i++)
            {
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("music.Volume",
                    Mathf.Lerp(-80f, musicInitialVol, i / 59f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat("sfxDiegetic.Volume",
                    Mathf.Lerp(-80f, sfxDiegeticInitialVol, i / 59f));
                SFXSourcePool.Instance.MasterAudioMixerGroup.audioMixer.SetFloat(
                    "sfxNondiegetic.Volume",
                    Mathf.Lerp(-80f, sfxNondiegeticInitialVol, i / 59f));

                as_eas.volume = Mathf.Lerp(1f, 0f, i / 59f);
                vignette.intensity.value = Mathf.Lerp(0.25f, 0f, i / 59f);

                yield return YieldOps.FixedUpdate;
            }


            vignette.active = false;
            as_eas.Stop();
            tRedEye.SetActive(false);

            Instance.SirenMusic.outputAudioMixerGroup = SFXSourcePool.Instance.AMG_SFXDiegetic;
            GameLogic.Instance.IsTurnStalled = false;

            s_EventFlag_SirenDialogue = true;

            ClearOngoingSequence();
        }
    }
}
