/*
 * Runs a tap-to-keep-alive timer. Each tap on either button sets tokeTime to 0.1, and Update adds
 * frame time until tokeTime reaches TOKE_LASTS (5 seconds). Reaching it starts a two-hour
 * cooldown, with its start stored as Unix seconds in the shared gameState, and taps are ignored
 * until Update sees that cooldown run out. UpdateUI shows one of the ready, active and cooldown
 * bong images, and Update rocks whichever one is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;

public class BongTimerUI : MonoBehaviour
{
	#region Public Components
	public Button startBtn;
	public Button startBtn2;
	public ProgressBar.ProgressBarBehaviour progressBar;
	public GameController gameController;
	public GameObject bongActive;
	public GameObject bongCooldown;
	public GameObject bongReady;
	public GameObject cooldown;
	public GameObject cloud;
	public Text helpText;
	#endregion

	#region UI Components
	public Text timeLabel;
	#endregion

	#region Global vars
	public double tokeTime;
	private bool wasRunning;
	private double cooldownTime = 7200; //2 Hours
	private int TOKE_LASTS = 5;
	private bool rockingRight = true;
	private float baseSpeed = 100;
	private Stopwatch stopwatch = new Stopwatch();
	#endregion

	void Start()
	{		
		startBtn.onClick.AddListener(() => {tokeUp(); });
		startBtn2.onClick.AddListener(() => {tokeUp(); });
	}

	private void tokeUp(){
		if (gameController.gameState.bongTimerCooldown){
			return;
		}
		gameController.soundManager.PlayTransition();
		// Restarting at 0.1 rather than adding time is what lets repeated taps keep the session
		// alive: each tap grants another full five seconds, and the nonzero value marks the timer
		// as active.
		tokeTime = .1f;
		UpdateUI();
	}

	public void UpdateUI(){
		gameController.moneyChanged = true;
		bongActive.SetActive(tokeTime > 0 && !gameController.gameState.bongTimerCooldown);
		bongCooldown.SetActive(gameController.gameState.bongTimerCooldown);
		bongReady.SetActive(tokeTime == 0 && !gameController.gameState.bongTimerCooldown);

		Image bongImage = cloud.GetComponent<Image>();
		if(!gameController.gameState.bongTimerCooldown){
			bongImage.color = new Color(1f, 1f, 1f, 1f);
			if(tokeTime > 0){
				helpText.text = "Keep Tapping, Mon!";
			}else{
				helpText.text = "tap to toke!\ntap again before time runs out!";
			}
		}else{
			progressBar.SetFillerSizeAsPercentage(100f, false); //Hack to keep it from resetting to zero
			bongImage.color = new Color(0.3f, 0.3f, 0.3f, 0.7f);
		}
		cooldown.SetActive(gameController.gameState.bongTimerCooldown);
		helpText.gameObject.SetActive(!gameController.gameState.bongTimerCooldown);
	}

	// Update is called once per frame
	void Update()
	{
		double remainingTime = TOKE_LASTS;
		if(gameController.gameState.bongTimerCooldown){
			double elapsedTime = GameController.UnixTimeNow() - gameController.gameState.bongTimerCurrentTime;
			// The +1 keeps the label above zero while time remains; 7,000 s elapsed shows 201 s.
			// On expiry, clearing tokeTime returns the UI to the ready state.
			remainingTime = cooldownTime - elapsedTime + 1;
			if(remainingTime <= 0){
				remainingTime = 0;
				gameController.gameState.bongTimerCooldown = false;
				gameController.gameState.bongTimerCurrentTime = 0;
				this.tokeTime = 0;
				UpdateUI();
			}
		}else if(tokeTime >= TOKE_LASTS){
			gameController.gameState.bongTimerCurrentTime = GameController.UnixTimeNow();
			gameController.gameState.bongTimerCooldown = true;
			gameController.soundManager.PlayErrorSound();
			UpdateUI();
		}else if(tokeTime > 0 && !gameController.gameState.bongTimerCooldown){
			remainingTime = TOKE_LASTS - tokeTime;
			// The percent is taken before tokeTime advances and before the +1 label offset: at
			// tokeTime 2.5 the bar shows 50 and the label 3.5 seconds.
			int displayPercent = (int)(remainingTime / TOKE_LASTS * 100);

			progressBar.SetFillerSizeAsPercentage(displayPercent, false);
			tokeTime += Time.deltaTime;
			remainingTime += 1;
		}
		timeLabel.text = "" + NumberUtils.TimeFormat(remainingTime);

		//Rotation stuff
		if(!gameController.gameState.bongTimerCooldown){
			GameObject img = bongReady;
			if(tokeTime > 0){
				img = bongActive;
			}

			float speed = baseSpeed;
			Quaternion rotation = img.transform.rotation;

			// Quaternion z is sin(angle/2), so the ±0.1 limits flip direction at about ±11.5
			// degrees. Each swing runs at 75% speed until it crosses back past zero.
			if(rockingRight){ 
				if(rotation.z > 0){
					speed = baseSpeed;
				}else{
					speed = baseSpeed * .75f;
				}
			}else{
				if(rotation.z < 0){
					speed = -baseSpeed;
				}else{
					speed = -(baseSpeed * .75f);
				}
			}
			if(rotation.z >= .1){
				rockingRight = false;
			}
			if(rotation.z <= -.1){
				rockingRight = true;
			}
			img.transform.Rotate(0, 0, speed * Time.deltaTime);
		}
	}
}
