using System.Collections;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using DalmeTia;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using XtraOps;

public partial class UIMenuRoomSetup
{
    /// <summary>
    /// Winds the card suits back to the table's defaults, one card a step, to the tape deck's rewind sound; the
    /// editor's buttons wait meanwhile. Denied (with a flicker) when the suits are the defaults already.
    /// </summary>
    private IEnumerator Edit_CardSuits_Reset_RT()
    {
        CardSuitCount dstCSC = CardSuitCount.GetDefaults(matchSettings.TableSize.Length, matchSettings.Players, graveyardSize);
        // The cards the three suits share. For example, a table length of 16 with 4 players gives
        // 16 + 5 - 4 = 17.
        int totalAcreCards = matchSettings.TableSize.Length + graveyardSize - matchSettings.Players;

        // Only Utilities and Redraws are compared, because Blanks and Graveyard are recomputed
        // from them on every step.
        bool IsReset() => matchSettings.cardSuitCount.Utilities == dstCSC.Utilities && matchSettings.cardSuitCount.Redraws == dstCSC.Redraws;

        if (IsReset())
        {
            CameraController.Instance.SFX_Deny();
            EditCardSuitUI_FlickerCount_Start();
            yield break;
        }

        // Selection, navigation and the editor's buttons are held for the whole wind and handed
        // back afterwards in the same order.
        UISelectionForcer.TryCacheCurrentSelectable(out var curSlse);
        EventSystem.current.sendNavigationEvents = false;
        foreach (var b in uicfg_ecs.buttons)
            b.interactable = false;
        uicfg_ecs.hitLimit = false;

        TapeDeckReWindSFX_Start();
        yield return new WaitForSeconds(uicfg_ecs.autoPressDelay);

        // Utilities move one unit per step until they match, then Redraws do. Going from 6/2 to
        // 4/5 takes 2 + 3 = 5 steps, 1/16 s apart.
        while (!IsReset())
        {
            CardSuitCount csc = matchSettings.cardSuitCount;
            if (csc.Utilities != dstCSC.Utilities)
                csc.Utilities += (int)Mathf.Sign(dstCSC.Utilities - csc.Utilities);
            else
                csc.Redraws += (int)Mathf.Sign(dstCSC.Redraws - csc.Redraws);
            // Keeps Utilities + Redraws + Blanks equal to totalAcreCards after every step.
            csc.Blanks = totalAcreCards - csc.Utilities - csc.Redraws;
            csc.Graveyard = dstCSC.Graveyard;
            // CardSuitCount is copied out, so the edited copy must be written back.
            matchSettings.cardSuitCount = csc;

            Edit_CardSuit_UIUpdate();
            yield return new WaitForSeconds(0.0625f);
        }

        UISelectionForcer.TryRestoreCachedSelectable();
        EventSystem.current.sendNavigationEvents = true;
        foreach (var b in uicfg_ecs.buttons)
            b.interactable = true;
        uicfg_ecs.hitLimit = true;
        // Clearing isWinding ends the red pulse loop in ClrPulseInd_Task.
        isWinding = false;

        EditCardSuitUI_FlickerCount_Start();
        // Waits one fixed update longer than the flicker lasts, so the selection comes back after
        // the counters are shown again.
        for (int i = 0; i < uicfg_ecs.flickerTime2 + 1; i++)
            yield return new WaitForFixedUpdate();
        curSlse.Select();
    }

    /// <summary>The card suit counters blink for flickerTime2 fixed updates (a refused edit, or a reset done), then stay shown.</summary>
    private async UniTask EditCardSuitUI_FlickerCount_Async(CancellationToken _token)
    {
        TextMeshProUGUI[] counts = { uicfg_ecs.utilityCount, uicfg_ecs.redrawCount, uicfg_ecs.blankCount };
        foreach (var c in counts)
            c.gameObject.SetActive(true);

        // Each fixed update toggles visibility. When the yield reports true, the task returns at
        // once and skips the final re-show.
        for (int i = 0; i < uicfg_ecs.flickerTime2; i++)
        {
            foreach (var c in counts)
                c.gameObject.SetActive(!c.gameObject.activeSelf);
            if (await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.FixedUpdate))
                return;
        }

        foreach (var c in counts)
            c.gameObject.SetActive(true);
    }

    /// <summary>While the utility pool winds back to its defaults, its limit and odds readouts pulse red; then they take their colours back.</summary>
    private async UniTask ClrPulseInd_Task()
    {
        TextMeshProUGUI[] inds =
        {
            uicfg_eup.tmp_hatchetMax, uicfg_eup.tmp_hatchetOdds, uicfg_eup.tmp_spyglassMax, uicfg_eup.tmp_spyglassOdds,
            uicfg_eup.tmp_waterMax, uicfg_eup.tmp_waterOdds, uicfg_eup.tmp_crowbarMax, uicfg_eup.tmp_crowbarOdds,
            uicfg_eup.tmp_arsonMax, uicfg_eup.tmp_arsonOdds,
        };
        // Original colours are captured before any pulsing, so they can be restored exactly.
        Color[] colors = inds.Select(x => x.color).ToArray();

        // The rewind starts in the same frame, after this task is created.
        if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.FixedUpdate))
            return;

        // PingPong(elapsed * 4, 1) goes from plain to red and back every 0.5 s, until isWinding is
        // cleared.
        for (float elapsed = 0f; isWinding; elapsed += Time.deltaTime)
        {
            float pulse = Mathf.PingPong(elapsed * 4f, 1f);
            for (int i = 0; i < inds.Length; i++)
                inds[i].color = Color.Lerp(colors[i], Color.red, pulse);
            if (await UniTaskOps.Yield_WhileAlive(CTOD, this, PlayerLoopTiming.Update))
                return;
        }

        for (int i = 0; i < inds.Length; i++)
            inds[i].color = colors[i];
    }
}
