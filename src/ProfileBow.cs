/*
 * Fills a bow stat panel for the ProfileWindow's CData.bow level. It shows the localized item
 * name, and controllability and pull speed to one decimal place, each with a progress bar scaled
 * to its own maximum.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ProfileBow : MonoBehaviour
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
		this.levelData = GameData.GetInstance().BowLevelDic[this.pWindow.CData.bow];
		this.equipName.text = LocalizationManager.GetTermTranslation(GameData.GetInstance().ItemData[this.levelData.cate_id].name);
		this.attr1Value.text = string.Format("{0:F1}", this.levelData.controllability_show);
		this.attr2Value.text = string.Format("{0:F1}", this.levelData.pull_speed_show);
		// Controllability is divided by 330 and pull speed by 290. Example: 165 controllability
		// gives a fill of 0.5.
		this.progressBar1.fillAmount = (float)this.levelData.controllability_show / 330f;
		this.progressBar2.fillAmount = (float)this.levelData.pull_speed_show / 290f;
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

	private BowLevel levelData;
}
