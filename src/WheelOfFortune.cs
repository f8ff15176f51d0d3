/*
 * Runs a prize wheel menu. Configure fills the pie slots from a spin configuration and sets the
 * menu up for a ready free or premium spin, or for an offer to buy one. PushClicked either starts
 * that purchase or launches a spin aimed at the target pie. Update steps the wheel through
 * Accelerating, Running and SlowDown along a precomputed braking curve, and animates the pointer
 * stick. Once the wheel stops, EndRotation calls SpinDone, which shows the reward popup and asks
 * the RewardSpin cloud script to grant the prize.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class WheelOfFortune : MonoBehaviour {

	public MenuHeader menuHeader;
	public MenuWheelFortune menuWheel;
	public GameObject wheel;
	public WheelPie[] wheelPies;
	public GameObject stick;
	public Animator animatorGlow;
	public Animator animatorButtonGlow;
	public AudioClip audioCoin;
	public AudioClip audioBankNote;
	public AudioClip audioPremium;
	public Button buttonSpin;
	public Image imageSpin;
	public Sprite spriteCoins;
	public Sprite spriteCash;
	public Text labelPrice;
	public Text labelHeader;
	public Text labelHeaderSmall;

	public bool purchasePremiumSpin;

	public Image moneyImageLeft;
	public Image moneyImageRight;
	public Sprite moneySpriteLeftFree;
	public Sprite moneySpriteRightFree;
	public Sprite moneySpriteLeftPremium;
	public Sprite moneySpriteRightPremium;
	public RectTransform particlesPremium;

	/// <summary>
	/// Every speed and rotation update uses this fixed step of one sixtieth of a second instead of
	/// Time.deltaTime, so braking in Update repeats exactly the steps CalculateSlowDown simulated.
	/// </summary>
	float stepTime = 0.016666668f;

	public enum WheelState {
		Accelerating,
		SlowDown,
		Running,
		Idle
	}

	/// <summary>
	/// The wheel stays Idle until PushClicked. Accelerating raises the speed, Running holds
	/// maxSpeed, and SlowDown brakes until EndRotation returns the wheel to Idle.
	/// </summary>
	WheelState wheelState = WheelState.Idle;
	int spinTarget = 0;
	int lastSpinTarget = 0;

	float speed = 0;
	float maxSpeed = 0;
	const float kLoopSpeed = 300;
	/// <summary>
	/// The deceleration used when braking starts; it shrinks each step but never goes below
	/// kBrakeSpeedEnd.
	/// </summary>
	const float kBrakeSpeedStart = 200;
	const float kBrakeSpeedEnd = 30;
	float brakeSpeed = 0;
	int winCoins = 0;
	int winCash = 0;
	int invokeSteps = 0;
	int initialCoins;
	int initialCash;

	int currentCoins;
	int currentCash;

	/// <summary>
	/// The wheel has 12 pies, so each one spans 30 degrees.
	/// </summary>
	const float kPieAngle = 30;
	float rotationZ = 0;
	float rotationStick = 0;

	int brakeSteps = 0;
	bool allowKnobSound;
	float timeSinceLastKnobSound;

	/// <summary>
	/// lastEndRotation is the absolute angle where the previous spin stopped. destinationRotation
	/// is the absolute angle the current spin must stop at. rotationNeededToSlowDown is how many
	/// degrees braking covers.
	/// </summary>
	float lastEndRotation = 0;
	float destinationRotation = 0;
	float rotationNeededToSlowDown = 0;

	/// <summary>
	/// How far the last stop went past its destination; the next destination subtracts it.
	/// </summary>
	float overRotation = 0;

	float sinHelper = 0;

	public AudioSource audioSourceKnob;
	public AudioSource audioSourceTurn;
	public AudioClip audioClipWin;
	public AudioClip audioPush;

	bool spinIsPremium;

	public PlayerAccountSpinConfiguration spinConfiguration;

	/// <summary>
	/// Clears every pie's value and icon, and shows the store price of the spin product when the
	/// purchase system knows it.
	/// </summary>
	public void InitWheel() {
		foreach(WheelPie wheelPie in wheelPies) {
			wheelPie.labelValue.text = string.Empty;
			wheelPie.imageType.gameObject.SetActive(false);
		}

		GameEngineInAppPurchaseProduct product = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier("com.zendator.ssp.spin");
		if (product != null) {
			labelPrice.text = product.formattedPrice;
		}
	}

	/// <summary>
	/// Advances the spin by one fixed step per frame and rotates the wheel. It then moves the
	/// pointer stick and plays knob clicks from the nearest knob's angle and the current speed.
	/// </summary>
	void Update() {
		timeSinceLastKnobSound += Time.deltaTime;

		if (wheelState == WheelState.Accelerating) {
			// Reaching the braking point during acceleration jumps straight to SlowDown, so a spin
			// can start braking before it ever reaches maxSpeed.
			if (CheckStartSlowDown() == false) {
				// Speed rises by about 2.9 per frame, so going from 1 to a maxSpeed of 500 takes
				// about 171 frames.
				speed += 175 * stepTime;
				if (speed >= maxSpeed) {
					speed = maxSpeed;
					wheelState = WheelState.Running;
				}	
			}
			rotationZ -= speed * stepTime;

		} else if (wheelState == WheelState.Running) {
			CheckStartSlowDown(); // keep checking because we could have overshot before!
			rotationZ -= speed * stepTime;

		} else if (wheelState == WheelState.SlowDown) {
			// When the precomputed brake steps run out while speed is still positive, the state
			// stays SlowDown. Each later frame then brakes again and retries EndRotation until
			// speed reaches zero.
			if (DoSlowDown() == false) {
				EndRotation();
			}
			rotationZ -= speed * stepTime;
		}

		// Rotation is only written while spinning, so the wheel stays where Reset or the last spin
		// left it.
		if (wheelState != WheelState.Idle) {
			wheel.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotationZ));
		}

		if (wheelPies != null) {
			float angle = -GetAngleToNearestPie();
			// Above this limit the stick swings on a sine wave instead of following the knobs.
			float speedLimit = (wheelState == WheelState.Running) ? 300 : 280;

			if (speed > speedLimit) {
				sinHelper += stepTime;
				float scaleSpeedBaseFrequency = GameEngineMath.ScaleValueWithSourceClamped(speed, speedLimit, 400, 70, 80);

				float sinusVoidFix = Mathf.Sin(sinHelper * scaleSpeedBaseFrequency);
				float scaleSpeedVoidFix = GameEngineMath.ScaleValueWithSourceClamped(speed, speedLimit, 400, 65, 75);

				// The sine value in -1 to 1 is the source range. The target runs from 48 to a
				// speed-dependent value between 65 and 75.
				rotationStick = GameEngineMath.ScaleValueWithSource(sinusVoidFix, -1, 1, 48, scaleSpeedVoidFix);
			} else if (angle > 35 && angle < 114) {
				if (speed < kLoopSpeed && allowKnobSound == true) {
					audioSourceKnob.Play();
					timeSinceLastKnobSound = 0;
					allowKnobSound = false;	
				}

				float angleScaleValueMax = GameEngineMath.ScaleValueWithSourceClamped(speed, 0, kBrakeSpeedStart, 0, 45);
				float angleScaleValueMin = GameEngineMath.ScaleValueWithSourceClamped(speed, 0, speedLimit, 60, 65);
					
				rotationStick = GameEngineMath.ScaleValueInvertedWithSource(angle, 35, 114, angleScaleValueMin, angleScaleValueMax);
			} else {
				// Outside the window the stick falls back towards 0 by a per-frame amount between
				// 4.5 and 7.5 degrees, depending on speed, and stops at 0.
				float decreaseSpeed = GameEngineMath.ScaleValueInvertedWithSourceClamped(speed, 0, 250, 7.5f, 4.5f);
				rotationStick -= decreaseSpeed;
				if (rotationStick < 0) {
					rotationStick = 0;
				}	
				allowKnobSound = true;
			}

			// The window branch is skipped above the limit, so this timer alone produces clicks
			// there, at most one per 0.075 seconds, which is about 13 a second.
			if (speed >= speedLimit && timeSinceLastKnobSound >= 0.075f) {
				audioSourceKnob.Play();
				timeSinceLastKnobSound = 0;
				allowKnobSound = false;
			}

			// The click pitch is scaled from the speed range 0 to kLoopSpeed onto 1 to 1.025.
			audioSourceKnob.pitch = GameEngineMath.ScaleValueWithSourceClamped(speed, 0, kLoopSpeed, 1, 1.025f);
			stick.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotationStick));
		}
	}

	/// <summary>
	/// Finds the knob image nearest the stick in world space with a linear search, then returns the
	/// angle from the stick to that knob.
	/// </summary>
	float GetAngleToNearestPie() {
		float maxDistance = 100000;
		GameObject closestPie = null;
		foreach(WheelPie pie in wheelPies) {
			float d = Vector3.Distance(stick.transform.position, pie.imageKnob.transform.position);
			if (d < maxDistance) {
				maxDistance = d;
				closestPie = pie.imageKnob.gameObject;
			}
		}
		return GameEngineMath.AngleFromToD(stick.transform.position, closestPie.transform.position);
	}

	/// <summary>
	/// Puts the wheel back at angle 0 and clears the previous stop angle, target and overshoot, so
	/// the next destination is counted from zero. wheelState is left unchanged.
	/// </summary>
	public void Reset() {
		rotationZ = 0;
		lastEndRotation = 0;
		lastSpinTarget = 0;
		speed = 0;
		timeSinceLastKnobSound = 0;
		overRotation = 0;
		wheel.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotationZ));
	}

	public void Configure(PlayerAccountSpinConfiguration _spinConfiguration) {
		int index = 0;

		// Reset runs first, so every configuration starts from the unrotated wheel with
		// lastSpinTarget at 0.
		Reset();

		spinConfiguration = _spinConfiguration;

		// With no pies, the spin button is disabled and the target, the win amounts and the labels
		// are not updated.
		if (spinConfiguration.Pies.Count == 0) {
			buttonSpin.interactable = false;
			return;
		}

		bool hasDebugLogged = false;
		foreach (PlayerAccountSpinConfigurationPie pie in spinConfiguration.Pies) {
			// Configuration pies fill wheel slots in order; pies beyond wheelPies.Length are
			// skipped.
			if (index < wheelPies.Length) {
				wheelPies[index].labelValue.text = pie.Value.ToString("N0");
				wheelPies[index].imageType.gameObject.SetActive(true);
				// CN shows the coin sprite and CA the cash sprite; any other type keeps the icon's
				// current sprite.
				if (pie.Type == "CN") {
					wheelPies[index].imageType.sprite = spriteCoins;
				}
				if (pie.Type == "CA") {
					wheelPies[index].imageType.sprite = spriteCash;
				}
				if (spinConfiguration.Premium) {
					wheelPies[index].SetPremiumColor();
				} else {
					wheelPies[index].SetOriginalColor();
				}

				++index;
			}
			else 
			{
				if (!hasDebugLogged)
				{
					Debug.LogError ("Invalid spin configuration, index: " + index + " wheelPies: " + wheelPies.Length + " configurationPies: " + spinConfiguration.Pies.Count +" premium: "+spinConfiguration.Premium);
					hasDebugLogged = true; // don't spam!
				}
			}
		}

		// Target indexes Pies. Here it picks the prize, and in PushClicked it sets how many
		// 30-degree slots the wheel advances.
		spinTarget = spinConfiguration.Target;

		winCoins = 0;
		winCash = 0;

		// At most one of winCoins and winCash is set; a target pie of any other type wins nothing.
		if (spinConfiguration.Pies [spinConfiguration.Target].Type == "CN") {
			winCoins = spinConfiguration.Pies[spinConfiguration.Target].Value;
		} else
		if (spinConfiguration.Pies [spinConfiguration.Target].Type == "CA") {
			winCash = spinConfiguration.Pies[spinConfiguration.Target].Value;
		}

		labelHeaderSmall.text = string.Empty;
		// When CanSpin is true, a free or premium spin is ready and the button starts it.
		// Otherwise the button offers to buy a premium spin, through purchasePremiumSpin.
		if (spinConfiguration.CanSpin) {
			animatorButtonGlow.Play("Glow");

			buttonSpin.interactable = true;
			imageSpin.gameObject.SetActive(false);
			labelPrice.gameObject.SetActive(false);

			if (spinConfiguration.Premium) {
				labelHeader.text = "PREMIUM SPIN";


				moneyImageLeft.sprite = moneySpriteLeftPremium;
				moneyImageRight.sprite = moneySpriteRightPremium;

				particlesPremium.gameObject.SetActive(true);

			} else {
				labelHeader.text = "FREE SPIN";
				labelHeaderSmall.text = "NEW FREE SPIN DAILY";

				moneyImageLeft.sprite = moneySpriteLeftFree;
				moneyImageRight.sprite = moneySpriteRightFree;

				particlesPremium.gameObject.SetActive(false);
			}

			purchasePremiumSpin = false;
			menuWheel.menuHeader.FadeOutPanel(0.3f);
		} else {
			animatorButtonGlow.Play("Glow");

			labelPrice.gameObject.SetActive(true);
			buttonSpin.interactable = true;
			imageSpin.gameObject.SetActive(false);

			labelHeader.text = "GET A PREMIUM SPIN";
			labelHeaderSmall.text = "HIGHER PRICES";

			purchasePremiumSpin = true;

			moneyImageLeft.sprite = moneySpriteLeftPremium;
			moneyImageRight.sprite = moneySpriteRightPremium;

			iTween.PunchScale(moneyImageLeft.gameObject, new Vector3(1, 0, 0), 2);
			iTween.PunchScale(moneyImageRight.gameObject, new Vector3(1, 0, 0), 2);

			particlesPremium.gameObject.SetActive(true);

			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioPremium, false, 1);

			menuWheel.menuHeader.FadeInPanel(1);
		}
	}

	/// <summary>
	/// Does nothing unless the wheel is Idle. In purchase mode it only hands over to menuWheel's
	/// premium spin purchase. Otherwise it launches a spin and disables the back and spin buttons
	/// until GrantDone.
	/// </summary>
	public void PushClicked(bool spinAfterAbortClicked = false) {
		if (wheelState == WheelState.Idle) {

			if (purchasePremiumSpin) {
				GameEngineSingleton<GameEngineAudio>.Instance.Click();
				menuWheel.PurchasePremiumSpin();
				return;
			}

			if (spinAfterAbortClicked) {
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:SpinAfterAbort");
			} else
			if (spinConfiguration.Premium) {
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:SpinPremium");
			} else {
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:SpinFree");
			}

			particlesPremium.gameObject.SetActive(false);

			menuWheel.lastSpinWasFreeSpin = spinConfiguration.Premium ? false : true;

			brakeSpeed = kBrakeSpeedStart;

			menuHeader.FadeOutPanel(0.3f);

			sinHelper = 0;
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioPush, false, 1);
			// Random.Range with int arguments excludes the upper bound, so maxSpeed is a whole
			// number from 450 to 549.
			maxSpeed = UnityEngine.Random.Range(450, 550);
			// This must come after maxSpeed is set: CalculateSlowDown simulates braking from
			// maxSpeed and also sets the brakeSteps that DoSlowDown counts down.
			rotationNeededToSlowDown = CalculateSlowDown();

			audioSourceTurn.Play ();

			speed = 1;

			wheelState = WheelState.Accelerating;

			int pieCount = 12;
			// The slot count wraps around the 12 pies: going from target 10 to target 2 gives 2 -
			// 10 = -8, and then 12 - 8 = 4.
			int piesToTurn = spinTarget - lastSpinTarget;

			if (piesToTurn < 0) {
				piesToTurn = pieCount + piesToTurn;
			}

			// Subtracting the overshoot turns lastEndRotation back into the previous destination.
			// The wheel then turns the target slots plus four full turns, plus a random -9 to 9
			// degrees. Starting from 0 with 4 slots, the destination is 120 + 1440 = 1560, plus or
			// minus up to 9.
			destinationRotation = lastEndRotation + (piesToTurn * kPieAngle) + (360 * 4) - overRotation + UnityEngine.Random.Range(-9f, 9f);
			lastSpinTarget = spinTarget;

			animatorGlow.Play("Glow");
			animatorButtonGlow.CrossFade("Default", 0.3f);

			menuWheel.buttonBack.interactable = false;
			buttonSpin.interactable = false;
			imageSpin.gameObject.SetActive(true);

			spinIsPremium = spinConfiguration.Premium;
		}
	}

	/// <summary>
	/// Halts the wheel at once without calling SpinDone, so no popup or cloud call follows; the
	/// rotation bookkeeping is left as it is.
	/// </summary>
	public void Stop() {
		audioSourceKnob.Stop ();
		audioSourceTurn.Stop ();
		speed = 0;
		wheelState = WheelState.Idle;
	}
		
	/// <summary>
	/// Called by EndRotation once the wheel is Idle. It shows the reward popup, then requests the
	/// grant from the RewardSpin cloud script. Both callbacks set granted and grantResult and then
	/// call GrantDone.
	/// </summary>
	public void SpinDone() {
		animatorGlow.Play("Glow");
		menuHeader.FadeInPanel(1);

		invokeSteps = 0;
		initialCoins = GameEngineSingleton<PlayerAccount>.Instance.userProfile.coins;
		currentCoins = initialCoins;

		initialCash = GameEngineSingleton<PlayerAccount>.Instance.userProfile.cash;
		currentCash = initialCash;

		// If the popup closes before the cloud call answers, a spinner shows until GrantDone hides
		// it.
		Action closeAction = () => {
			if (granted == false) {
				menuWheel.ShowSpinner();
			}
		};

		menuWheel.menuManager.PushMenu(menuWheel.menuManager.menuRewardPopup, null, null, null, closeAction);

		menuWheel.menuManager.menuRewardPopup.labelTitle.text = "YOU WON!";
		menuWheel.menuManager.menuRewardPopup.labelDescription.text = "Congratulations for your win!";

		if (winCoins > 0) {
			menuWheel.menuManager.menuRewardPopup.ShowVirtualCurrency("CN", (uint)winCoins);
		} else if (winCash > 0) {
			menuWheel.menuManager.menuRewardPopup.ShowVirtualCurrency("CA", (uint)winCash);
		}

		granted = false;

		GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("RewardSpin", new Dictionary<string, object>() {
			{"Reward", true},
			{"Premium", spinIsPremium},
			{"Coins", winCoins},
			{"Cash", winCash}
		}, (result, resultArguments) => {

			if (winCoins > 0) {
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:WonCoins", winCoins);
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:WonCoins:" + winCoins);
			} else if (winCash > 0) {
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:WonCash", winCash);
				GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Spin:WonCash:" + winCash);
			}


			// A Spins entry in the result carries the next spin configuration, passed on as text.
			if (resultArguments.ContainsKey("Spins")) {
				GameEngineSingleton<PlayerAccount>.Instance.SpinGotConfiguration(resultArguments["Spins"].ToString());
			}

			granted = true;
			grantResult = true;

			GrantDone();

		}, (error) => {
			granted = true;
			grantResult = false;
			GrantDone();
		});
	}

	bool granted;
	bool grantResult;
	/// <summary>
	/// Hides the spinner and re-enables the back button that PushClicked disabled. It refreshes the
	/// available spins only after a successful grant.
	/// </summary>
	public void GrantDone() {
		menuWheel.HideSpinner();
		menuWheel.buttonBack.interactable = true;
		if (grantResult) {
			menuWheel.UpdateAvailableSpin();	
		}
	}

	/// <summary>
	/// Simulates in advance the braking that DoSlowDown will do, starting from maxSpeed. It sums
	/// the degrees turned until speed reaches zero and counts the steps in brakeSteps. The sum
	/// tells how far before destinationRotation braking must begin. Deceleration starts at 200,
	/// drops by 0.75 per step above speed 45 and by 1.05 below it, and never goes under 30.
	/// </summary>
	float CalculateSlowDown() {
		float s = maxSpeed;
		float r = 0;
		float brake = kBrakeSpeedStart;
		brakeSteps = 0;
		while (true) {
			s -= brake * stepTime;
			float b = s > 45 ? 0.75f : 1.05f;
			brake -= b;
			if (brake <= kBrakeSpeedEnd) {
				brake = kBrakeSpeedEnd;
			}
			brakeSteps++;
			// The step that takes speed to zero or below adds no rotation. This matches Update,
			// where EndRotation zeroes the speed before that frame's rotation is applied.
			if (s <= 0) {
				break;
			}
			r += s * stepTime;
		}
		return r;
	}

	/// <summary>
	/// One braking frame, with the same arithmetic as CalculateSlowDown; it returns false once the
	/// precomputed steps are used up.
	/// </summary>
	bool DoSlowDown() {
		speed -= brakeSpeed * stepTime;
		float b = speed > 45 ? 0.75f : 1.05f;
		brakeSpeed -= b;
		if (brakeSpeed <= kBrakeSpeedEnd) {
			brakeSpeed = kBrakeSpeedEnd;
		}
		brakeSteps--;

		return brakeSteps > 0;
	}

	/// <summary>
	/// Once the absolute rotation passes the braking point, it sets rotationZ back to exactly that
	/// point and speed to maxSpeed, then applies the first brake step. Update then repeats
	/// CalculateSlowDown's steps, so the wheel stops on destinationRotation whatever the overshoot
	/// and whether or not maxSpeed was reached.
	/// </summary>
	bool CheckStartSlowDown() {
		if (Mathf.Abs(rotationZ) >= (destinationRotation - rotationNeededToSlowDown)) {
			rotationZ = -((destinationRotation - rotationNeededToSlowDown));
			speed = maxSpeed;
			DoSlowDown();
			wheelState = WheelState.SlowDown;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Goes Idle only once speed is zero or below. It records where the wheel stopped and how far
	/// it passed destinationRotation, for the next PushClicked.
	/// </summary>
	void EndRotation() {
		if (speed <= 0) {
			speed = 0;
			wheelState = WheelState.Idle;
			audioSourceTurn.Stop();
			GameEngineSingleton<GameEngineAudio>.Instance.PlayOneShot(audioClipWin, false, 1);
			lastEndRotation = Mathf.Abs(rotationZ);
			overRotation = lastEndRotation - destinationRotation;
			SpinDone();
		}
	}
}
