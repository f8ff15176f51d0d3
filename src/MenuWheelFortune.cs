/*
 * Drives the wheel-of-fortune menu: on open it fills the wheel's header labels, initialises the
 * wheel, picks which spin configuration to show and prefetches a rewarded video.
 * UpdateAvailableSpin is the shared refresh step after each account round-trip (premium purchase,
 * video reward, configuration refresh), so the wheel reflects the account's current spin state.
 * Leaving goes through OnBackClicked, which leaves at once, asks the player to confirm losing a
 * pending spin, or offers an extra spin for watching a video. The leaving paths end in BackToMenu,
 * which stops the wheel before popping the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Assertions;
using System;
using System.Collections.Generic;

// A Wheel of fortune for the game

public class MenuWheelFortune : Menu
{
/* Fields */
	public Button buttonBack;
	public Dialog prefabDialog;
	public WheelOfFortune wheelOfFurtune;
	public GameEngineItemDefinition itemPurchasePremiumSpin;
	/// <summary>
	/// Reset to false on every open and read by OnBackClicked as one of the conditions for offering
	/// the video spin.
	/// </summary>
	public bool lastSpinWasFreeSpin;

/* Constructors */
	public MenuWheelFortune()
	{
	}

/* Methods */
	public override void Awake()
	{
		base.Awake();
	}

	public override void OnMenuOpen()
	{
		wheelOfFurtune.labelHeader.text = "WHEEL OF FORTUNE";
		wheelOfFurtune.labelHeaderSmall.text = "DAILY CHANCE FOR FREE STUFF";

		// The wheel is initialised before UpdateAvailableSpin configures it with the account's
		// spin state.
		wheelOfFurtune.InitWheel();
		UpdateAvailableSpin();

		lastSpinWasFreeSpin = false;

		base.OnMenuOpen();

		// Fetched on open so a video may be ready by the time OnBackClicked checks
		// IsRewardedVideoAvailable.
		GameEngineSingleton<GameEngineAds>.Instance.FetchRewardedVideo();
	}

	public override void OnMenuOpened()
	{
		base.OnMenuOpened();
	}

	public void UpdateAvailableSpin()
	{
		PlayerAccountSpinConfiguration spinConfiguration = GameEngineSingleton<PlayerAccount>.Instance.SpinGetSpinnable();
		// With no spinnable configuration, the wheel is shown with the premium configuration
		// instead.
		if (spinConfiguration == null)
		{
			spinConfiguration = GameEngineSingleton<PlayerAccount>.Instance.spinConfigurations.Premium;
		}
		wheelOfFurtune.Configure(spinConfiguration);
	}

	public void PurchasePremiumSpin()
	{
		ShowPurchasingSpinner(null);
		// Success refreshes the spin configurations from the server before refreshing the wheel;
		// both error paths do the same cleanup, so the spinner is hidden on every outcome.
		GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(
			itemPurchasePremiumSpin,
			(GameEnginePurchaseItemResult result) =>
			{
				GameEngineSingleton<PlayerAccount>.Instance.SpinUpdateConfigurations(
					() => {
						HideSpinner();
						UpdateAvailableSpin();
					},
					(GameEnginePlayerAccountErrorExecuteCloudScript error) => {
						HideSpinner();
						UpdateAvailableSpin();
					}
				);
			},
			(GameEnginePlayerAccountErrorPurchase error) =>
			{
				HideSpinner();
				UpdateAvailableSpin();
			}
		);
	}

	public override void Update()
	{
		base.Update();
	}

	public override void UpdateAutoplay()
	{
		base.UpdateAutoplay();

		// Should we go back?
		if (buttonBack.IsActive() && buttonBack.interactable && UnityEngine.Random.Range(0, 250) == 1)
		{
			// Taken with probability 1/250 per call: Range(0, 250) yields 0 to 249 and only 1
			// matches, and only while the back button is active and interactable.
			OnBackClicked();
		}
		else
		// Should we spin the wheel?
		if (wheelOfFurtune.buttonSpin.IsActive() && wheelOfFurtune.buttonSpin.interactable && UnityEngine.Random.Range(0, 200) == 1)
		{
			// Tried only when going back was not chosen, with a 1/200 chance per call.
			wheelOfFurtune.PushClicked(false);
		}
	}

	public void OnBackClicked()
	{
		// A premium spin that could still be used is simply marked cancelled; no confirmation is
		// asked.
		if (wheelOfFurtune.spinConfiguration != null && wheelOfFurtune.spinConfiguration.CanSpin && wheelOfFurtune.spinConfiguration.Premium)
		{
			wheelOfFurtune.spinConfiguration.cancelled = true;
			BackToMenu();
		}
		else
		if (wheelOfFurtune.spinConfiguration != null && wheelOfFurtune.spinConfiguration.CanSpin)
		{
			// A non-premium spin is still pending: confirm first. LOSE leads to OnMissSpin, SPIN
			// to OnSpin, closing counts as LOSE, and SPIN starts focused.
			GameEngineSingleton<GameEngineAudio>.Instance.Click();
			GameObject dialogGameObject = GameObject.Instantiate(prefabDialog.gameObject);
			Dialog dialog = dialogGameObject.GetComponent<Dialog>();
			dialog.labelHeader.text = "LOSE YOUR SPIN";
			dialog.labelButtonLeft.text = "LOSE";
			dialog.labelButtonRight.text = "SPIN";
			dialog.labelTitle.text = "Are you sure you want to miss the opportunity to get free stuff?".ToUpper();
			dialog.labelText.text = string.Empty;
			dialog.onCloseIsLeft = true;
			dialog.onLeftButton = OnMissSpin;
			dialog.onRightButton = OnSpin;
			dialog.initialSelectedGameObject = dialog.panelButtonRight;

			menuManager.PushMenu(dialog);

			if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
			{
				// Range(0, 100) > 50 holds for 51 to 99, so autoplay loses the spin 49 times in
				// 100 and spins otherwise, after 1 to 3 seconds.
				if (UnityEngine.Random.Range(0, 100) > 50)
				{
					dialog.Invoke("OnLeftButtonClicked", UnityEngine.Random.Range(1.0f, 3.0f));
				}
				else
				{
					dialog.Invoke("OnRightButtonClicked", UnityEngine.Random.Range(1.0f, 3.0f));
				}
			}
		}
		else
		if (wheelOfFurtune.spinConfiguration != null && wheelOfFurtune.spinConfiguration.VideoSpinAvailable && lastSpinWasFreeSpin && GameEngineSingleton<GameEngineAds>.Instance.IsRewardedVideoAvailable())
		{
			// Reached only when no spin is left, the configuration allows a video spin, the last
			// spin was free and an ad is ready.
			GameEngineSingleton<GameEngineAudio>.Instance.Click();
			GameObject dialogGameObject = GameObject.Instantiate(prefabDialog.gameObject);
			Dialog dialog = dialogGameObject.GetComponent<Dialog>();
			dialog.labelHeader.text = "ONE MORE FREE TRY";
			dialog.labelButtonLeft.text = "NO, THANKS";
			dialog.labelButtonRight.text = "YES, WATCH VIDEO";
			dialog.labelTitle.text = "Spin and Win once more for free by watching a short video!".ToUpper();
			dialog.labelText.text = string.Empty;
			dialog.onCloseIsLeft = true;
			// The dialog stays open on clicks; WatchVideo and MissWatchVideo pop it themselves,
			// WatchVideo only once the video has finished.
			dialog.dontCloseOnButtonClick = true;
			dialog.onLeftButton = MissWatchVideo;
			dialog.onRightButton = WatchVideo;
			dialog.initialSelectedGameObject = dialog.panelButtonRight;

			menuManager.PushMenu(dialog);

			if (GameEngineSingleton<Autoplay>.Instance.isAutoplayActive)
			{
				// Autoplay always declines the video.
				dialog.Invoke("OnLeftButtonClicked", UnityEngine.Random.Range(1.0f, 3.0f));
			}
		}
		else
		{
			// Nothing is pending or on offer, so leave directly.
			BackToMenu();
		}
	}

	public void WatchVideo(Dialog dialog)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		if (!GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(
			() =>
			{
				// Runs only after the video has been shown; it pops the dialog, then reports the
				// view to the account, and refreshes the wheel whether that call succeeds or
				// fails.
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:WatchedVideo");
				dialog.menuManager.PopMenu();

				ShowSpinner();
				GameEngineSingleton<PlayerAccount>.Instance.SpinWatchedVideo(
					()=> {
						HideSpinner();
						UpdateAvailableSpin();
					},
					(GameEnginePlayerAccountErrorExecuteCloudScript error) => {
						HideSpinner();
						UpdateAvailableSpin();
					}
				);
			}
		))
		{
		}
	}

	public void MissWatchVideo(Dialog dialog)
	{
		// The dialog is popped before leaving; false means BackToMenu plays no click here.
		dialog.menuManager.PopMenu();
		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:MissWatchVideo");
		BackToMenu(false);
	}

	public void OnSpin(Dialog dialog)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// Spins the wheel as if the spin button had been pressed.
		wheelOfFurtune.PushClicked();
	}

	public void OnMissSpin(Dialog dialog)
	{
		// CanSpin is checked again because the state may have changed while the dialog was open.
		PlayerAccountSpinConfiguration spinConfiguration = wheelOfFurtune.spinConfiguration;
		if (spinConfiguration != null && wheelOfFurtune.spinConfiguration.CanSpin)
		{
			wheelOfFurtune.spinConfiguration.cancelled = true;
			GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:Miss");

			ShowSpinner();
			// Reports the forfeited spin to the RewardSpin cloud script with Reward false and the
			// premium flag. A returned Spins value replaces the account's spin configuration;
			// success and error both hide the spinner and leave.
			GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript(
				"RewardSpin",
				new Dictionary<string, object>() {
					{ "Reward", false },
					{ "Premium", wheelOfFurtune.spinConfiguration.Premium },
				},
				(GameEnginePlayerAccountExecuteCloudScriptResult result, Dictionary<string, object> resultArguments) =>
				{
					if (resultArguments.ContainsKey("Spins"))
					{
						GameEngineSingleton<PlayerAccount>.Instance.SpinGotConfiguration(resultArguments["Spins"].ToString());
					}

					HideSpinner();
					BackToMenu();
				},
				(GameEnginePlayerAccountErrorExecuteCloudScript error) => {
					HideSpinner();
					BackToMenu();
				}
			);
		}
		else
		{
			BackToMenu();
		}
	}

	public void BackToMenu(bool playClick = true)
	{
		if (playClick)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.Click();
		}

		// A missing wheel is logged rather than dereferenced, so the menu is still popped.
		if (wheelOfFurtune == null)
		{
			Debug.LogError("Odd null reference, MenuWheelOfFortune::wheelOfFurtune");
		}
		else
		{
			wheelOfFurtune.Stop();
		}

		menuManager.BackMenu();
	}
}
