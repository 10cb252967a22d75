/*
 * Runs the level-complete screen. Active picks one of two frames: the ad frame when a native ad is
 * available and the level is not a rating level, otherwise the plain frame. It then slides that
 * frame in, reveals one star per interval, and scales in the retry, next and close buttons. On
 * levels 1 and 2 it also points an arrow at the next button. Each button slides the frame back out
 * before it ends the game, retries, or returns to the level list, and every Hide asks the SDK to
 * hide the ad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using LuaFramework;
using FruitGarden;

namespace PribeZa.UI
{
	/// <summary>
	/// This page show when player win the level
	/// </summary>
	public class GameWinPage : TTUIPage
	{
		Slider slider;

		UnityEngine.UI.Button button_next, button_retry, button_close;

		UnityEngine.UI.Button button_next_adv, button_retry_adv, button_close_adv;

		/// <summary>
		/// Aliases for whichever frame's buttons Active chose, so the click and guide code works
		/// the same for both frames.
		/// </summary>
		UnityEngine.UI.Button current_next, current_retry, current_close;

		Text scoreText;

		/// <summary>
		/// Slide endpoints for the active frame, copied from the plain-frame pair
		/// (originPoint1/targetPoint1) or the ad-frame pair (originPoint2/targetPoint2) in Active.
		/// </summary>
		Vector2 originPoint, targetPoint;

		Vector2 originPoint1, targetPoint1;

		Vector2 originPoint2, targetPoint2;

		RectTransform currentFrame;

		RectTransform frame;

		RectTransform frame_adv;

		SoundManager soundMgr;

		//引导
		RectTransform maskPanel;

		RectTransform arrow;

		/// <summary>
		/// The next button's parent as recorded in Active, so ResetGuide can put the button back
		/// after CheckDoGuide moves it to the page root.
		/// </summary>
		Transform currentNextParent;

		string[] m_MessageList = new string[0]
                              {
		                          
		                      };

		/// <summary>
		/// 显示评价界面的关卡
		/// </summary>
		List<int> showRateLevels;

		public GameWinPage()
		:base(UIType.Normal, UIMode.DoNothing, UICollider.None){
			showRateLevels = new List<int>() { 21, 36, 66 };
		}

		public override void Awake(GameObject go)
		{
			Controller.Instance.RegisterViewCommand(this,m_MessageList);

			soundMgr = AppFacade.Instance.GetManager<SoundManager>("SoundManager");

			frame = transform.Find("Frame") as RectTransform;
			frame_adv = transform.Find("Frame-adv") as RectTransform;

			currentFrame = frame_adv;

			maskPanel = transform.Find("MaskPanel") as RectTransform;
			arrow = transform.Find("arrow") as RectTransform;

			// Each off-screen point keeps the frame's x and only changes y: 800 for the plain
			// frame and 600 for the ad frame.
			originPoint1 = frame.anchoredPosition;
			targetPoint1 = new Vector2(originPoint1.x, 800);

			originPoint2 = frame_adv.anchoredPosition;
			targetPoint2 = new Vector2(originPoint2.x, 600);

			button_next = transform.Find("Frame/Button-next").GetComponent<UnityEngine.UI.Button>();
			button_retry = transform.Find("Frame/Button-retry").GetComponent<UnityEngine.UI.Button>();
			button_close = transform.Find("Frame/Button-close").GetComponent<UnityEngine.UI.Button>();

			button_next_adv = transform.Find("Frame-adv/Button-next").GetComponent<UnityEngine.UI.Button>();
			button_retry_adv = transform.Find("Frame-adv/Button-retry").GetComponent<UnityEngine.UI.Button>();
			button_close_adv = transform.Find("Frame-adv/Button-close").GetComponent<UnityEngine.UI.Button>();

			button_next.onClick.AddListener(OnNextClick);

			button_retry.onClick.AddListener(OnRetryClick);

			button_close.onClick.AddListener(OnCloseClick);

			button_next_adv.onClick.AddListener(OnNextClick);

			button_retry_adv.onClick.AddListener(OnRetryClick);

			button_close_adv.onClick.AddListener(OnCloseClick);

			// The score label is found only under the plain frame, so the ad frame shows no score
			// from this field.
			scoreText = transform.Find("Frame/ScoreText").GetComponent<Text>();
		}

		public override void OnMessage(IMessage message)
		{
			
			switch(message.Name)
			{
				 
			}
		}

		public override void Refresh()
		{
			base.Refresh();

			// Stars are hidden here and revealed later by the sequence in Active, so a repeat win
			// starts with no stars showing.
			GameObject starObj1 = currentFrame.Find("Stars/Star1/show").gameObject;
			GameObject starObj2 = currentFrame.Find("Stars/Star2/show").gameObject;
			GameObject starObj3 = currentFrame.Find("Stars/Star3/show").gameObject;

			starObj1.SetActive(false);
			starObj2.SetActive(false);
			starObj3.SetActive(false);

			maskPanel.gameObject.SetActive(false);
			arrow.gameObject.SetActive(false);
			// The arrow may still be a child of the next button from a previous guide, so it is
			// moved back under the page root.
			arrow.SetParent(transform);
		}

		public override void Active()
		{
			base.Active();

			int level = LevelManager.Instance.data.level;

			// Example: with a native ad ready at level 21, the plain frame is used because 21 is a
			// rating level, while at level 22 the ad frame is shown.
			if (ADState.hasNative && showRateLevels.Contains(level) == false)
			{
				AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(MsgInfo.Command.SHOW_AD, null));

				frame.gameObject.SetActive(false);
				frame_adv.gameObject.SetActive(true);

				currentFrame = frame_adv;

				current_close = button_close_adv;
				current_next = button_next_adv;
				current_retry = button_retry_adv;

				originPoint = originPoint2;
				targetPoint = targetPoint2;

				// Recorded before CheckDoGuide can re-parent the button.
				currentNextParent = current_next.transform.parent;
			}
			else
			{
				frame.gameObject.SetActive(true);
				frame_adv.gameObject.SetActive(false);

				currentFrame = frame;

				current_close = button_close;
				current_next = button_next;
				current_retry = button_retry;

				originPoint = originPoint1;
				targetPoint = targetPoint1;

				currentNextParent = current_next.transform.parent;
			}

			current_retry.gameObject.SetActive(false);
			current_next.gameObject.SetActive(false);
			current_close.gameObject.SetActive(false);

			soundMgr.PlayBacksound("Sounds/music_succ", true, false);
            scoreText.text = LevelManager.Instance.gameData.totalScore.ToString();
            
			GlobalDelegate.OnPageShow.Invoke(this);

			// The frame is placed at its off-screen point first, so the tween always slides it in
			// from the same spot.
			currentFrame.anchoredPosition = targetPoint;

			currentFrame.DOAnchorPos(originPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(()=>{
				GameObject starObj1 = currentFrame.Find("Stars/Star1/show").gameObject;
				GameObject starObj2 = currentFrame.Find("Stars/Star2/show").gameObject;
				GameObject starObj3 = currentFrame.Find("Stars/Star3/show").gameObject;

				// Timeline for three stars: after the slide-in, three star steps of TWEEN_SPEED
				// each, then another TWEEN_SPEED, then retry, next and close 0.1s apart. With zero
				// stars no sequence is built, so the three buttons stay hidden.
				int starCount = LevelManager.Instance.GetCurrentStarCount();

				float tweenInterval = TWEEN_SPEED;

				if (starCount > 0)
				{
					var seq = DOTween.Sequence();

					if (starCount >= 1)
					{
						seq.AppendInterval(tweenInterval);

						seq.AppendCallback(()=>{
							starObj1.SetActive(true);

							soundMgr.Play("Sounds/sound_star1", Vector3.zero, 1, true);
						});
					}

					if (starCount >= 2)
					{
						seq.AppendInterval(tweenInterval);

						seq.AppendCallback(()=>{
							starObj2.SetActive(true);

							soundMgr.Play("Sounds/sound_star2", Vector3.zero, 1, true);
						});
					}

					if (starCount >= 3)
					{
						seq.AppendInterval(tweenInterval);

						seq.AppendCallback(()=>{
							starObj3.SetActive(true);

							soundMgr.Play("Sounds/sound_star1", Vector3.zero, 1, true);
						});
					}

					seq.AppendInterval(tweenInterval);

					seq.AppendCallback(()=>{
						ButtonDoScaleShow(current_retry);
					});

					seq.AppendInterval(0.1f);

					seq.AppendCallback(()=>{
						ButtonDoScaleShow(current_next);
					});

					seq.AppendInterval(0.1f);

					seq.AppendCallback(()=>{
						ButtonDoScaleShow(current_close);

						// The guide runs only after the close button appears, which is the last
						// step, so the next button is already active when it gets re-parented.
						CheckDoGuide();
					});
					
					seq.Play();
				}

			});

			// All three checks must pass. SetShowRate is called before the page opens, and
			// GradePage appears over this page because this page's mode is DoNothing.
			if (showRateLevels.Contains(level) && InitScript.CheckShowRate(level) && InitScript.CheckFirstShowRate())
			{
				InitScript.SetShowRate(level);

				TTUIPage.ShowPage<GradePage>();
			}
		}

		/// <summary>
		/// Turns the button on at zero scale and grows it to full size over 0.3s with an OutBack
		/// overshoot.
		/// </summary>
		void ButtonDoScaleShow(UnityEngine.UI.Button btn)
		{
			btn.gameObject.SetActive(true);
			btn.transform.localScale = Vector3.zero;

			btn.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
		}

		void CheckDoGuide()
		{
			int level = LevelManager.Instance.data.level;

			// Only on levels 1 and 2: the mask and arrow go to the top of the sibling order, and
			// the next button is then moved to the page root and placed last so it draws above the
			// mask. The arrow becomes its child, 100 units above it.
			if(level == 1 || level == 2)
			{
				maskPanel.gameObject.SetActive(true);
	 			arrow.gameObject.SetActive(true);

				maskPanel.transform.SetAsLastSibling();
                arrow.transform.SetAsLastSibling();
                
				current_next.transform.SetParent(transform);

				current_next.transform.SetAsLastSibling();

				arrow.SetParent(current_next.transform);

				arrow.anchoredPosition = Vector2.up * 100;
				arrow.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// Undoes CheckDoGuide. It is safe to call when no guide ran, because the button just
		/// returns to the parent it already has.
		/// </summary>
		void ResetGuide()
		{
			maskPanel.gameObject.SetActive(false);
	 		arrow.gameObject.SetActive(false);

			current_next.transform.SetParent(currentNextParent);
		}

		void OnNextClick()
		{
			GlobalDelegate.OnPageHide.Invoke(this);
			GlobalDelegate.OnButtonClick();
			ResetGuide();

			currentFrame.anchoredPosition = originPoint;

			currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(()=>{
				LevelManager.Instance.EndGame();

                // The next level is current + 1, clamped: 192 stays 192 and 191 becomes 192.
                int levelNext = LevelManager.Instance.data.level + 1;

                if(levelNext > 192)
                    levelNext = 192;

				AppFacade.Instance.SendMessageCommand("StartGame", levelNext);

				Hide();
			});
		}
        
		void OnRetryClick()
		{
			GlobalDelegate.OnPageHide.Invoke(this);
			GlobalDelegate.OnButtonClick();

			currentFrame.anchoredPosition = originPoint;

			currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(()=>{
				LevelManager.Instance.Retry();
				Hide();
			});
		}

		void OnCloseClick()
		{
			GlobalDelegate.OnPageHide.Invoke(this);
			GlobalDelegate.OnButtonClick();

			currentFrame.anchoredPosition = originPoint;

			currentFrame.DOAnchorPos(targetPoint, TWEEN_SPEED).SetEase(Ease.InOutBack).OnComplete(()=>{
				// The page hides before the level list opens, and the menu music replaces the win
				// music.
				Hide();
				LevelManager.Instance.EndGame();
				ShowPage<GameLevelPage>();
				AppFacade.Instance.GetManager<SoundManager>("SoundManager").PlayBacksound("Sounds/music_menu", true, true);
			});
		}

		/// <summary>
		/// Sends HIDE_AD on every hide, whichever frame was shown, then runs the base hide.
		/// </summary>
		public override void Hide()
		{
			AppFacade.Instance.GetManager<SDKManager>("SDKManager").CallAndroid(new MsgInfo(MsgInfo.Command.HIDE_AD, null));

			base.Hide();
		}
	}
}
