using BraleDor;
using Cysharp.Threading.Tasks;
using LocalizationManagerRuntime;
#if UNRESOLVED_USINGS // Left out: using directives for namespaces and types this build does not hold.
using QuickOutline;
#endif
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XtraOps;
#if UNRESOLVED_USINGS
using XtraOps.UI;
using static DalmeTia.NetworkSettings;
#endif
using Random = System.Random;

using Member = Steamworks.Friend;
#if UNRESOLVED_USINGS
using MemberPerm = DalmeTia.PlayerPermissions;
#endif
using ResultEnum = Steamworks.Result;

using DalmeTia;
	public partial class UIMenuRoomSetup : NetworkBehaviour
	{
		private IEnumerator Edit_UtilityPool_Reset_RT()
		{
			matchSettings.UtilityPoolConfig.UtilityPool =
				ToDistinctToScale100(
				matchSettings.UtilityPoolConfig.UtilityPool.CreateCopy());

			var srcUPC = matchSettings.UtilityPoolConfig;
			var dstUPC = UtilityPoolConfig.GetDefaults(uicfg_eup.perPlayerMax);
			var dstUT_Arr =
				dstUPC.UtilityPool.Distinct().OrderBy(x => x).ToArray();

			var dstUtilPool = dstUPC.UtilityPool;
			dstUPC.UtilityPool = ToDistinctToScale100(dstUtilPool.CreateCopy());

			bool utility_limits_equal =
				srcUPC.UtilityPool.SimilarTo(dstUPC.UtilityPool);
			bool limits_equal =
				srcUPC.PerPlayerLimits.SimilarTo(dstUPC.PerPlayerLimits);

			if (utility_limits_equal && limits_equal)
			{
				CameraController.Instance.SFX_Deny();
				FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
				yield break;
			}

			UISelectionForcer.TryCacheCurrentSelectable(out var curSlse);
			EventSystem.current.sendNavigationEvents = false;
			foreach (var se in uicfg_eup.selectables)
			{
				se.interactable = false;
			}

			UniTask.Create(ClrPulseInd_Task).Forget();
			uicfg_eup.hitLimit = false;

			TapeDeckReWindSFX_Start();
			yield return new WaitForSeconds(uicfg_ecs.autoPressDelay);

			while (!(utility_limits_equal && limits_equal))
			{
				if (!Edit_UtilityPool_TryResetLimits_Step(
					ref matchSettings.UtilityPoolConfig, dstUPC, dstUT_Arr))
				{
					Edit_UtilityPool_ResetOdds_Step(matchSettings.UtilityPoolConfig, dstUPC, dstUT_Arr);
				}

				Edit_UtilityPool_UIUpdate();

				utility_limits_equal = matchSettings.UtilityPoolConfig.UtilityPool.SimilarTo(dstUPC.UtilityPool);
				limits_equal = matchSettings.UtilityPoolConfig.PerPlayerLimits.SimilarTo(dstUPC.PerPlayerLimits);

				yield return new WaitForSeconds(0.0625f);
			}

			UISelectionForcer.TryRestoreCachedSelectable();
			EventSystem.current.sendNavigationEvents = true;
			foreach (var se in uicfg_eup.selectables)
			{
				se.interactable = true;
			}
			uicfg_eup.panel.SetActive(false);
			uicfg_eup.panel.SetActive(true);
			uicfg_eup.hitLimit = true;
			isWinding = false;

			FlickerUI_Start(uicfg_eup.panel.gameObject, uicfg_ecs.flickerTime2);
			for (int i = 0; i < uicfg_ecs.flickerTime2 + 1; i++)
			{
				yield return new WaitForFixedUpdate();
			}
			curSlse.Select();

			yield break;
		}
	}
