/*
 * Shows the end-of-match panel from ScoreManager's last result. Rank 1 shows the victory board and
 * animation with kills and time. Any other rank shows the defeat board with rank, kills and
 * survival time, plus a separate icon for 2nd, for 3rd or for anything lower. Tapping the
 * background finishes the game only after a defeat, Close always does. Hiding after a victory
 * resets the confetti and hides the animation.
 */
using DalraVo.Achievement;
using DalraVo.Currency;
using DalraVo.Ranking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndGameScreen : UIScreen
{
    public Button Container;
    public GameObject VictoryBoard;
    public GameObject DefeatBoard;
    public GameObject VictoryIcon;
    public Animator VictoryAnim;
    public GameObject SecondIcon;
    public GameObject ThirdIcon;
    public GameObject DefeatIcon;
    public Button Close;
    public GameObject VictoryStarCount;

    [Space(10), Header("Victory Panel")]
    public TextMeshProUGUI VictoryLastKill;
    public TextMeshProUGUI LastVictoryTime;

    [Header("Defeat Panel")]
    [Space(10)]
    public TextMeshProUGUI DefeatRank;
    public TextMeshProUGUI DefeatLastKill;
    public TextMeshProUGUI DefeatSurviveTime;

    private void Awake()
    {
        // After a victory the background tap is ignored, so Close is the only way out.
        Container.onClick.AddListener(() =>
        {
            if (ScoreManager.LastRank != 1)
            {
                GameManager.Instance.FinishGame();
            }
        });

        Close.onClick.AddListener(() =>
        {
            GameManager.Instance.FinishGame();
        });
    }
    protected override void ShowScreen()
    {
        base.ShowScreen();

        if (ScoreManager.LastRank == 1)
        {
            VictoryBoard.SetActive(true);
            VictoryIcon.SetActive(true);
            VictoryStarCount.SetActive(true);
            VictoryAnim.gameObject.SetActive(true);
            // Layer -1 and time 0 restart the Show animation from its start each time the screen
            // opens.
            VictoryAnim.Play("Show", -1, 0);

            VictoryLastKill.text = ScoreManager.LastKill.ToString();
            LastVictoryTime.text = ScoreManager.LastSurviveTime.ToString();

            DefeatBoard.SetActive(false);

            DefeatIcon.SetActive(false);
            SecondIcon.SetActive(false);
            ThirdIcon.SetActive(false);
        }
        else
        {
            VictoryBoard.SetActive(false);
            VictoryIcon.SetActive(false);
            VictoryStarCount.SetActive(false);
            // E.g. rank 5 shows "#5".
            DefeatRank.text = string.Format("#{0}", ScoreManager.LastRank);
            DefeatLastKill.text = ScoreManager.LastKill.ToString();
            DefeatSurviveTime.text = ScoreManager.LastSurviveTime.ToString();

            DefeatBoard.SetActive(true);

            // Each branch turns on exactly one of the three defeat icons.
            if (ScoreManager.LastRank == 2)
            {
                DefeatIcon.SetActive(false);
                SecondIcon.SetActive(true);
                ThirdIcon.SetActive(false);
            }
            else if (ScoreManager.LastRank == 3)
            {
                DefeatIcon.SetActive(false);
                SecondIcon.SetActive(false);
                ThirdIcon.SetActive(true);
            }
            else
            {
                DefeatIcon.SetActive(true);
                SecondIcon.SetActive(false);
                ThirdIcon.SetActive(false);
            }
        }
    }

    protected override void HideScreen()
    {
        base.HideScreen();
        // LastRank is read again at hide time; it matches the value used on show only if nothing
        // changed it in between.
        if (ScoreManager.LastRank == 1)
        {
            GameManager.Instance.ResetConfetti();
            VictoryAnim.gameObject.SetActive(false);
        }
    }
}
