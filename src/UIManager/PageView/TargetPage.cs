/*
 * Shows the current level's move count and collect targets, then after 1.5 s hides itself and
 * calls LevelManager.ReadyStartGame.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FruitGarden;

namespace PribeZa.UI
{
	/// <summary>
	/// 开局显示关卡目标和步数，稍后自动关闭并开始游戏
	/// </summary>
	public class TargetPage : TTUIPage
	{
		Text moveText;

		Transform targets;

		public TargetPage() : base(UIType.Normal, UIMode.DoNothing, UICollider.None)
		{
		}

		public override void Awake(GameObject go)
		{
			moveText = transform.Find("Frame/MoveText").GetComponent<Text>();
			targets = transform.Find("Frame/Targets");
		}

		public override void Active()
		{
			base.Active();
			LevelData data = LevelManager.Instance.data;
			moveText.text = data.moves.ToString();
			for (int i = 0; i < targets.childCount; i++)
			{
				Transform target = targets.GetChild(i);
				// Slots beyond targetList.Count are hidden. Targets beyond the number of slots are
				// not shown.
				target.gameObject.SetActive(i < data.targetList.Count);
				if (i < data.targetList.Count)
				{
					BaseItemData item = data.targetList[i].itemData;
					// Fruit (id 0) picks its sprite by color; every other item uses color 0.
					target.Find("image").GetComponent<Image>().sprite = ItemFactory.Instance.GetItemSprite(item.id, item.id == 0 ? item.color : 0);
					target.Find("Text").GetComponent<Text>().text = data.targetList[i].count.ToString();
				}
			}
			DOTween.Sequence().AppendInterval(1.5f).AppendCallback(() =>
			{
				Hide();
				LevelManager.Instance.ReadyStartGame();
			});
		}
	}
}
