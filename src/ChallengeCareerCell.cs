using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// One row of ChallengeRecordWindow: opponent, result, score and time of one challenge.
/// </summary>
public class ChallengeCareerCell : MonoBehaviour
{
    [SerializeField]
    private Text oppName;
    [SerializeField]
    private Text result;
    [SerializeField]
    private Text score;
    [SerializeField]
    private Text time;

    public ChallengeRecord record { get; set; }

    void Start()
    {
        oppName.text = record.opp_name;
        // result is 1 for a win, 2 for a draw and 0 for a loss.
        if (record.result == 1)
        {
            result.text = LocalizationManager.GetTermTranslation("Win");
        }
        else if (record.result == 2)
        {
            result.text = LocalizationManager.GetTermTranslation("Draw");
        }
        else
        {
            result.text = LocalizationManager.GetTermTranslation("Lose");
        }
        score.text = record.score;
        time.text = record.time;
    }
}
