/*
 * Fills an arrow stat panel for the ProfileWindow's CData.arrow level. It looks up that level's
 * entry, shows the item's localized name and defend_show to one decimal place, and sets
 * progressBar1 to defend_show out of 155.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ProfileArrow : MonoBehaviour
{
	private void Start()
	{
		this.Init();
	}

	private void Update()
	{
	}

	private void Init()
	{
		// Runs only once from Start, so later changes to CData are not shown.
		this.levelData = GameData.GetInstance().ArrowLevelDic[this.pWindow.CData.arrow];
		this.equipName.text = LocalizationManager.GetTermTranslation(GameData.GetInstance().ItemData[this.levelData.cate_id].name);
		this.attr1Value.text = string.Format("{0:F1}", this.levelData.defend_show);
		// Example: defend_show 77.5 gives a fill of 0.5.
		this.progressBar1.fillAmount = (float)this.levelData.defend_show / 155f;
	}

	[SerializeField]
	private Text equipName;

	[SerializeField]
	private Text attr1Value;

	[SerializeField]
	private Text attr2Value;

	[SerializeField]
	private Image progressBar1;

	[SerializeField]
	private Image progressBar2;

	[SerializeField]
	private ProfileWindow pWindow;

	private ArrowLevel levelData;
}
