using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using BraleDor;
using DalmeTia;
using TMPro;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using Unity.Collections;
#endif
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using XtraOps;
using Ops = XtraOps.Ops;
using MathOps = XtraOps.MathOps;
using CollectionOps = XtraOps.CollectionOps;
#if UNRESOLVED_USINGS
using CoroutineOps = XtraOps.CoroutineOps;
#endif
using VInspector;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public partial class UIMenuRoomSetup : NetworkBehaviour
{
	public void Edit_CardSuits_CloseUI()
	{
		UniTask.Create(async () =>
		{
			try
			{
				Edit_CardSuit_UIUpdate();
				ApplyMatchSettings();
				foreach (var r in uicfg_ecs.buttons)
					r.interactable = false;
				var sfxTapeDeckInsert_as = SFXSourcePool.Instance.SpawnSFX(
					Vector3.zero, uicfg_ecs.sfxTapeDeckInsert);
				var sfxTapeDeckEject_as = SFXSourcePool.Instance.SpawnSFX(
					Vector3.zero, uicfg_ecs.sfxTapeDeckEject);
				var sfxTapeDeckClose_as = SFXSourcePool.Instance.SpawnSFX(
					Vector3.zero, uicfg_ecs.sfxTapeDeckClose);
				sfxTapeDeckClose_as.Playback(1.3f);
				for (var i = 0; i < uicfg_ecs.flickerTime; i++)
				{
					uicfg_ecs.panel.gameObject.SetActive(
						!uicfg_ecs.panel.gameObject.activeInHierarchy);
					if (await UniTaskOps.Yield_WhileAlive(this.CTOD, this, PlayerLoopTiming.FixedUpdate))
						return;
				}

				uicfg_ecs.panel.gameObject.SetActive(false);
				if (uicfg_ecs.sfxTapeDeckFeed_as != null) uicfg_ecs.sfxTapeDeckFeed_as.Stop();
				while (sfxTapeDeckInsert_as.isPlaying || sfxTapeDeckEject_as.isPlaying
					|| sfxTapeDeckClose_as.isPlaying)
				{
					if (await UniTaskOps.Yield_WhileAlive(this.CTOD, this, PlayerLoopTiming.FixedUpdate))
						return;
				}

				uicfg_ecs.modal.gameObject.SetActive(false);
				uicfg_ecs.uiEditCardSuits.Select();
			}
			catch (Exception except)
			{
				DebugConsole.LogError(GetType(), $"{except}", gameObject, true, false, true);
			}
		});
	}

	[UnityEventCallback]
	public void AutoRepeatButton_Start(Button _button)
	{
		if (autoRepeatingBtn == _button) return;
		autoRepeatingBtn = _button;
		UniTaskOps.ReplaceCTS(ref autoRepeatButton_cts, this);
		AutoRepeatButton_Async(_button, uicfg_ecs.autoPressDelay, autoRepeatButton_cts.Token).Forget();
	}

	private async UniTaskVoid AutoRepeatButton_Async(Button _button, float _autoPressDelay, CancellationToken _token)
	{
		try
		{
			TapeDeckReWindSFX_Start();

			var elapsed = 0.0f;
			var stopped = false;
			while (elapsed < _autoPressDelay)
			{
				if (!IsUIButtonHeld(_button) || TapeRewind_HitActiveLimit()
					|| await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.Update))
				{
					stopped = true;
					break;
				}

				elapsed += Time.deltaTime;
			}

			while (!stopped && IsUIButtonHeld(_button))
			{
				_button.onClick.Invoke();

				for (var i = 6; i > 0; i--)
				{
					if (!IsUIButtonHeld(_button) || TapeRewind_HitActiveLimit()
						|| await UniTaskOps.Yield_WhileAlive(_token, this, PlayerLoopTiming.FixedUpdate))
					{
						stopped = true;
						break;
					}
				}

				if (stopped)
					break;

				elapsed += Time.deltaTime;
			}

			autoRepeatingBtn = null;
			isWinding = false;
		}
		catch (Exception except)
		{
			Console.WriteLine($"{except}");
			Console.WriteLine();
		}
	}

	private bool IsUIButtonHeld(Button _button)
	{
		if (CameraController.Instance == null) return false;
		var isUIButtonHeld = EventSystem.current.currentSelectedGameObject == _button.gameObject;
		var click = CameraController.Instance.IsInputtingClick();
		return isUIButtonHeld & click;
	}

	public void Edit_CardSuits_Reset() => StartCoroutine(Edit_CardSuits_Reset_RT());

	private void TapeDeckReWindSFX_Start()
	{
		if (isWinding) return;
		StartCoroutine(TapeDeckReWindSFX_RT());
	}

	private IEnumerator TapeDeckReWindSFX_RT()
	{
		isWinding = true;
		var sfxWindUp_as = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckReWind1);
		while (sfxWindUp_as.isPlaying || TapeRewind_HitActiveLimit())
			yield return null;
		var sfxWindLoop_as = SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckReWind2);
		while (isWinding && !TapeRewind_HitActiveLimit()) yield return null;
		sfxWindLoop_as.Stop();
		sfxWindLoop_as.Return_SFXSourceToPool();

		if (uicfg_ecs.sfxTapeDeckWindStop.audioClip != null)
			SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckWindStop);
		if (uicfg_ecs.sfxTapeDeckFeed_as != null) uicfg_ecs.sfxTapeDeckFeed_as.clip = null;
		isWinding = false;
	}

	private bool TapeRewind_HitActiveLimit()
	{
		return uicfg_ecs.HitActiveLimit || uicfg_eup.HitActiveLimit;
	}

	[UnityEventCallback]
	public void Edit_UtilityPool_SpawnUI() => Edit_UtilityPool_SpawnUI_Async().Forget();

	private async UniTaskVoid Edit_UtilityPool_SpawnUI_Async()
	{
		try
		{
			Edit_UtilityPool_UIUpdate();
			foreach (var s in uicfg_eup.selectables)
				if (s != null)
					s.interactable = false;
			uicfg_eup.modal.SetActive(true);
			if (uicfg_eup.selectables.Length != 0) uicfg_eup.selectables[0].Select();

			if (uicfg_ecs.sfxTapeDeckStart.audioClip != null)
			{
				SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckStart);
			}

			if (uicfg_ecs.sfxTapeDeckInsert.audioClip != null)
			{
				SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckInsert);
			}

			if (uicfg_ecs.sfxTapeDeckWindStop.audioClip != null)
			{
				UniTask.Create(async () =>
				{
					await UniTask.WaitForSeconds(0.450f, false, PlayerLoopTiming.FixedUpdate);
					SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckWindStop);
				}).Forget();
			}

			if (uicfg_ecs.sfxTapeDeckFeed_as != null)
			{
				uicfg_ecs.sfxTapeDeckFeed_as.Stop();
			}

			UniTask.Create(async () =>
			{
				await UniTask.WaitForSeconds(0.050f / 0.6f, false, PlayerLoopTiming.FixedUpdate);
				if (uicfg_ecs.sfxTapeDeckFeed.audioClip != null)
					uicfg_ecs.sfxTapeDeckFeed_as = SFXSourcePool.Instance.SpawnSFX(
						Vector3.zero, uicfg_ecs.sfxTapeDeckFeed);
				if (uicfg_ecs.sfxTapeDeckPowerOn.audioClip != null)
					SFXSourcePool.Instance.SpawnSFX(Vector3.zero, uicfg_ecs.sfxTapeDeckPowerOn);
			}).Forget();

			for (var i = 0; i < uicfg_ecs.flickerTime; i++)
			{
				uicfg_eup.flickerObjects.SetActive(
					!uicfg_eup.panel.gameObject.activeInHierarchy);
				if (await UniTaskOps.Yield_WhileAlive(this.CTOD, this, PlayerLoopTiming.FixedUpdate))
					return;
			}

			uicfg_eup.flickerObjects.SetActive(true);
			foreach (var s in uicfg_eup.selectables)
				s.interactable = true;
			uicfg_eup.flickerObjects.SetActive(false);
			uicfg_eup.flickerObjects.SetActive(true);
			if (uicfg_eup.selectables.Length != 0) uicfg_eup.selectables[0].Select();
		}
		catch (Exception expt)
		{
			DebugConsole.LogError(GetType(), $"{expt}", gameObject, true, false, true);
		}
	}

	private void Edit_UtilityPool_UIUpdate()
	{
		UtilityType[] utils = matchSettings.UtilityPoolConfig.UtilityPool;
		matchSettings.UtilityPoolConfig.EnforceSize();
		byte[] limits = matchSettings.UtilityPoolConfig.PerPlayerLimits;
		uicfg_eup.tmp_hatchetMax.text = $"{limits[(int)UtilityType.Hatchet]}";
		uicfg_eup.tmp_spyglassMax.text = $"{limits[(int)UtilityType.Spyglass]}";
		uicfg_eup.tmp_waterMax.text = $"{limits[(int)UtilityType.Water]}";
		uicfg_eup.tmp_crowbarMax.text = $"{limits[(int)UtilityType.Crowbar]}";
		uicfg_eup.tmp_arsonMax.text = $"{limits[(int)UtilityType.Arson]}";
		var h = CollectionOps.CountOf(utils, UtilityType.Hatchet);
		var hOdds = Math.Max(0, MathOps.RoundToInt(100f * h / utils.Length));
		uicfg_eup.tmp_hatchetOdds.text = $"{hOdds}%";
		var s = CollectionOps.CountOf(utils, UtilityType.Spyglass);
		var sOdds = Math.Max(0, MathOps.RoundToInt(100f * s / utils.Length));
		uicfg_eup.tmp_spyglassOdds.text = $"{sOdds}%";
		var w = CollectionOps.CountOf(utils, UtilityType.Water);
		var wOdds = Math.Max(0, MathOps.RoundToInt(100f * w / utils.Length));
		uicfg_eup.tmp_waterOdds.text = $"{wOdds}%";
		var c = CollectionOps.CountOf(utils, UtilityType.Crowbar);
		var cOdds = Math.Max(0, MathOps.RoundToInt(100f * c / utils.Length));
		uicfg_eup.tmp_crowbarOdds.text = $"{cOdds}%";
		var a = CollectionOps.CountOf(utils, UtilityType.Arson);
		var aOdds = Math.Max(0, MathOps.RoundToInt(100f * a / utils.Length));
		uicfg_eup.tmp_arsonOdds.text = $"{aOdds}%";
		Edit_UtilityPool_HandleWarningText();
	}

	private void Edit_UtilityPool_HandleWarningText()
	{
		var csc_def = CardSuitCount.GetDefaults(matchSettings.TableSize.Length, matchSettings.Players);
		var warns = CinematicManager.CheckUCS_MatchSettings(matchSettings.cardSuitCount, csc_def,
			matchSettings.UtilityPoolConfig, false);
		var display = warns[1];

		uicfg_eup.tmp_payoutWarning.rectTransform.localScale = display ? Vector3.one : Vector3.zero;

		if (display)
		{
			var text = StrOps.RttSprite("CardUtility2", 175) + "\r"
				+ StrOps.RttSprite("alpha_x", Color.red, 175) + " ";
			uicfg_eup.tmp_payoutWarning.text = text
				+ RSM_LKs.LK_RoomMenu_MatchSettings_PayoutVoided.GetLocalizedString(
					"The current match settings will void utility credit payout.");
		}
	}

	public void Edit_UtilityPool(string _command)
	{
		var sbs = _command.Split(" ");
		var s0 = sbs.ElementAt_Catch(0).ToLowerInvariant();
		if (!Enum.TryParse(s0, true, out UtilityType utilityType))
			throw new Exception($"Invalid UtilityType! ({s0})");

		var s1 = sbs.ElementAt_Catch(1).ToLowerInvariant();
		var s2 = sbs.ElementAt_Catch(2).ToLowerInvariant();
		if (s1.Contains("player"))
		{
			if (s2.Contains("up")) Edit_UtilityPool_Limit(utilityType, +1);
			else Edit_UtilityPool_Limit(utilityType, -1);
		}
		else
		{
			if (s2.Contains("up")) Edit_UtilityPool_Odds(utilityType, +1);
			else
			{
				matchSettings.UtilityPoolConfig.UtilityPool.RandomIndexOf(utilityType);
				Edit_UtilityPool_Odds(utilityType, -1);
			}
		}

		Edit_UtilityPool_UIUpdate();
	}

	private void Edit_UtilityPool_Limit(UtilityType _utilityType, int _delta)
	{
		var max = uicfg_eup.perPlayerMax;
		var limit = matchSettings.UtilityPoolConfig.PerPlayerLimits[(int)_utilityType];
		var newLimit = limit + _delta;

		if (newLimit > limit && newLimit > max)
		{
			CameraController.Instance.SFX_Deny();
			FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
			uicfg_eup.hitLimit = true;
			return;
		}

		if (newLimit < 1)
		{
			CameraController.Instance.SFX_Deny();
			FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
			uicfg_eup.hitLimit = true;
			return;
		}

		matchSettings.UtilityPoolConfig.PerPlayerLimits[(int)_utilityType] = (byte)newLimit;
		Edit_UtilityPool_UIUpdate();
		uicfg_eup.hitLimit = false;
	}

	private void Edit_UtilityPool_Odds(UtilityType _utilityType, int _delta)
	{
		var utilPool = matchSettings.UtilityPoolConfig.UtilityPool;
		utilPool = ToDistinctToScale100(utilPool.CreateCopy());
		var count = utilPool.CountOf(_utilityType);
		var newCount = count + _delta;

		if (newCount < 0 || newCount > 100)
		{
			CameraController.Instance.SFX_Deny();
			FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
			uicfg_eup.hitLimit = true;
			return;
		}

		var defs = UtilityPoolConfig.GetDefaults(uicfg_eup.perPlayerMax);
		var defList = defs.UtilityPool.Distinct().OrderBy(x => x).ToArray();
		var nk = (defList.IndexOf(_utilityType) + 1).WrapIntValue_(0, defList.Length - 1);
		var nextType = defList[nk];
		if (_delta > 0)
		{
			while (_utilityType == nextType || utilPool.CountOf(nextType) < 1)
			{
				if (_utilityType == nextType)
				{
					CameraController.Instance.SFX_Deny();
					FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
					uicfg_eup.hitLimit = true;
					return;
				}

				nk = (nk + 1).WrapIntValue_(0, defList.Length - 1);
				nextType = defList[nk];
			}
		}

		utilPool = SetCount(utilPool, _utilityType, newCount);
		utilPool = SetCount(utilPool, nextType, utilPool.CountOf(nextType) - _delta);
		matchSettings.UtilityPoolConfig.UtilityPool = utilPool.CreateCopy();
		Edit_UtilityPool_UIUpdate();
		uicfg_eup.hitLimit = false;
	}

	private static T[] SetCount<T>(IEnumerable<T> input, T target, int _count)
	{
		var list = input.Where(x => !EqualityComparer<T>.Default.Equals(x, target)).ToList();
		for (var i = 0; i < _count; i++)
		{
			list.Add(target);
		}

		return list.ToArray();
	}

	private UtilityType[] ToDistinctToScale100(UtilityType[] utilPool)
	{
		var default_ = Utility.LegalUtilityTypes.Last();
		if (utilPool.Length < 100)
		{
			var distinct = utilPool.ToHashSet();
			var list = distinct.ToList();
			foreach (var u in distinct)
			{
				if (u == default_) continue;
				list = SetCount(list, u,
					Mathf.RoundToInt(100 / (float)distinct.Count)).ToList();
			}

			while (list.Count < 100)
			{
				list.Add(default_);
			}

			utilPool = list.ToArray();
		}

		return utilPool;
	}

	private void FlickerUI_Start(GameObject _go, int _flickerTime = 8)
	{
		UniTaskOps.ReplaceCTS(ref flickerUI_cts, this);
		FlickerUI_Async(flickerUI_cts.Token, _go, _flickerTime).Forget();
	}

	private async UniTask FlickerUI_Async(CancellationToken _token, GameObject _go, int _flickerTime = 8)
	{
		for (var i = 0; i < _flickerTime; i++)
		{
			_go.SetActive(!_go.activeInHierarchy);
			if (await UniTaskOps.Yield_WhileAlive(_token, this))
				return;
		}

		_go.SetActive(false);
	}

	public void Edit_UtilityPool_Reset() => StartCoroutine(Edit_UtilityPool_Reset_RT());

	private static bool Edit_UtilityPool_TryResetLimits_Step(ref UtilityPoolConfig _upCfg,
		UtilityPoolConfig _upCfg_def, UtilityType[] _defUtilityTypes)
	{
		foreach (var u in _defUtilityTypes)
		{
			var l = _upCfg.GetLimit(u);
			var l_def = _upCfg_def.GetLimit(u);
			if (l != l_def)
			{
				var clamped = MathOps.Clamp(l_def - l, -1, 1);
				_upCfg.SetLimit(u, (byte)(l + clamped));
				return true;
			}
		}

		return false;
	}

	private bool Edit_UtilityPool_ResetOdds_Step(UtilityPoolConfig _upCfg,
		UtilityPoolConfig _upCfg_def, UtilityType[] _defUtilityTypes)
	{
		foreach (var u in _defUtilityTypes)
		{
			var o = _upCfg.UtilityPool.CountOf(u);
			var o_def = _upCfg_def.UtilityPool.CountOf(u);
			if (o != o_def)
			{
				var clamped = MathOps.Clamp(o_def - o, -1, 1);
				Edit_UtilityPool_Odds(u, clamped);
				return true;
			}
		}

		return false;
	}

	[UnityEventCallback]
	public void Edit_UtilityPool_CloseUI()
	{
		UniTask.Create(async () =>
		{
			try
			{
				Edit_UtilityPool_UIUpdate();
				ApplyMatchSettings();

				foreach (var s in uicfg_eup.selectables)
					s.interactable = false;
				var sfxTapeDeckInsert_as = SFXSourcePool.Instance.SpawnSFX(
					Vector3.zero, uicfg_ecs.sfxTapeDeckInsert);
				var sfxTapeDeckEject_as = SFXSourcePool.Instance.SpawnSFX(
					Vector3.zero, uicfg_ecs.sfxTapeDeckEject);
				var sfxTapeDeckClose_as = SFXSourcePool.Instance.SpawnSFX(
					Vector3.zero, uicfg_ecs.sfxTapeDeckClose);
				sfxTapeDeckClose_as.Playback(1.3f);
				for (var i = 0; i < uicfg_ecs.flickerTime; i++)
				{
					uicfg_eup.flickerObjects.SetActive(!uicfg_eup.panel.gameObject.activeInHierarchy);
					if (await UniTaskOps.Yield_WhileAlive(this.CTOD, this, PlayerLoopTiming.FixedUpdate))
						return;
				}

				uicfg_eup.flickerObjects.SetActive(false);
				if (uicfg_ecs.sfxTapeDeckFeed_as != null)
					uicfg_ecs.sfxTapeDeckFeed_as.Stop();
				while (sfxTapeDeckInsert_as.isPlaying || sfxTapeDeckEject_as.isPlaying
					|| sfxTapeDeckClose_as.isPlaying)
				{
					if (await UniTaskOps.Yield_WhileAlive(this.CTOD, this, PlayerLoopTiming.FixedUpdate))
						return;
				}

				uicfg_eup.modal.gameObject.SetActive(false);
				uicfg_eup.uiEditUtilityPool.Select();
			}
			catch (Exception exception)
			{
				DebugConsole.LogError(GetType(), $"{exception}", gameObject, true, false, true);
			}
		});
	}

	[UnityEventCallback, ServerOnly]
	public void Edit_TurnTimer()
	{
		NetworkOps.ThrowIfNotServer();

		var array = new ushort[]
		{
			0,
			15,
			30,
			45,
			60
		};
		var i = (Array.IndexOf(array, matchSettings.TurnTimeLimit) + 1).WrapIntValue_(0, array.Length - 1);
		matchSettings.TurnTimeLimit = array[i];
		GameLogic.Instance.SetTurnTimeLimit(matchSettings.TurnTimeLimit);
		Edit_TurnTimer_UI();
	}

	private void Edit_TurnTimer_UI()
	{
		if (matchSettings.TurnTimeLimit == 0)
		{
			cfgMSUI.uiTurnTimerButtonText.text = RSM_LKs.LK_SetupInfo_Timer_None.GetLocalizedString("NONE");
		}
		else
			cfgMSUI.uiTurnTimerButtonText.text = $"{matchSettings.TurnTimeLimit}s";
	}

	private bool IsTeamBattle => matchSettings.TeamCount > 1 && matchSettings.TeamCount != matchSettings.Players;

	private void PlayerChangeTeam_NetworkToServerRpg()
	{
		if (IsHost)
			PlayerChangeTeam_Server(0);
		else
			PlayerChangeTeam_ServerRpc();
	}

	[ServerRpc(RequireOwnership = false)]
	private void PlayerChangeTeam_ServerRpc(ServerRpcParams _serverRpcParams = default)
		=> PlayerChangeTeam_Server(_serverRpcParams.Receive.SenderClientId);
}
