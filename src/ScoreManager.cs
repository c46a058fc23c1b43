/*
 * Keeps the score and combo for one run and shows them in UI text. Each stomp calls AddTotalScore,
 * which raises the per-hit points at combo thresholds, moves the Walker into harder phases and
 * starts the music on the first hit. ResetCombo, called on landing, ends the run: it shows a
 * result line, resets the Walker and stops the music. InitScore clears the display when the next
 * jump leaves the ground.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScoreManager : MonoBehaviour
{
    [SerializeField]
    private BGMManager bgmManager;
    [SerializeField]
    private Walker walker;
    [SerializeField]
    private Transform transformArrow;
    [SerializeField]
    private Text textScore;
    [SerializeField]
    private Text textInterjection;
    [SerializeField]
    private Vector3 scaleChangeInterjection;
    [SerializeField]
    private float secScaleChangeInterjectionLarge;
    [SerializeField]
    private float secScaleChangeInterjectionSmall;
    [SerializeField]
    private float secFadeOutInterjecttion;
    [SerializeField]
    private Image imageBlackPanel;
    [SerializeField]
    private float secFadeInBlackPanel;
    [SerializeField]
    private Camera mainCamera;
    [SerializeField]
    private float limitXPosition;
    [SerializeField]
    private Image canvasBackgroundPanel;
    [SerializeField]
    private Image canvasButtonPanel;

    private int totalScore;
    private int scoreRate = 1;
    private int combo;

    private Sequence sequenceInterjection;
    private Sequence sequenceArrow;

    private bool everOnceAddScore;

    private void Awake()
    {
        totalScore = 0;
        combo = 0;
        everOnceAddScore = false;
        // Orthographic size is half the visible height. The width spans ±limitXPosition, the
        // height is that width divided by the aspect, and 2 units are added. For example,
        // limitXPosition 9 at 16:9 gives 18 × 0.5625 + 2 = 12.125, so the size is 6.0625.
        mainCamera.orthographicSize = (((limitXPosition * 2) * (1 / mainCamera.aspect) + 2) ) * 0.5f;
    }

    // Use this for initialization
    void Start()
    {
        textInterjection.text = "Fumu";
        textScore.text = totalScore.ToString();

        sequenceArrow = DOTween.Sequence();
        // Bobs the arrow between local y 2.9 and 3.1, 0.25 s each way, forever.
        sequenceArrow.Append(transformArrow.DOLocalMoveY(3.1f, 0.25f))
            .Append(transformArrow.DOLocalMoveY(2.9f, 0.25f))
            .SetLoops(-1);

        imageBlackPanel.gameObject.SetActive(true);
        // Fades the black panel out, then deactivates it so it no longer covers the screen.
        imageBlackPanel.DOFade(0, secFadeInBlackPanel)
            .OnComplete(() =>
            {
                imageBlackPanel.gameObject.SetActive(false);
            });

    }

    public void AddTotalScore()
    {
        combo++;

        // Set on the first scoring hit and never cleared; InitScore and the RESULT message depend
        // on it.
        if (!everOnceAddScore)
        {
            everOnceAddScore = true;
        }

        switch (combo)
        {
            // The total resets here, on the first hit of a run, so the previous run's total stays
            // on screen until then; after this case the total becomes 1.
            case 1:
                transformArrow.gameObject.SetActive(false);
                textInterjection.text = string.Empty;
                bgmManager.BGMPlay();
                totalScore = 0;
                break;
            // Multipliers compound: scoreRate is 1 for combos 1–4, then 2 at 5, 4 at 15, 16 at 30,
            // 64 at 40, 512 at 50, 1024 at 75 and 2048 from 100 on. The threshold hit itself
            // already earns the new rate.
            case 5:
                textInterjection.text = "GOOD.";
                scoreRate *= 2;
                walker.SetPhase1();
                break;
            case 15:
                textInterjection.text = "NICE!";
                scoreRate *= 2;
                walker.SetPhase2();
                break;
            case 30:
                textInterjection.text = "EXCELLENT!!";
                scoreRate *= 4;
                walker.SetPhase3();
                break;
            case 40:
                textInterjection.text = "WONDERFULL!!!";
                scoreRate *= 4;
                walker.SetPhase4();
                break;
            case 50:
                textInterjection.text = "FEVER!!!!";
                scoreRate *= 8;
                walker.SetPhase5();
                break;
            case 75:
                textInterjection.text = "SUPER FEVER!!!!!";
                scoreRate *= 2;
                walker.SetPhase6();
                break;
            case 100:
                textInterjection.text = "HYPER FEVER!!!!!!";
                scoreRate *= 2;
                walker.SetLastPhase();
                break;
        }

        totalScore += scoreRate;

        // Caps the total at seven digits; ResetCombo checks for this exact value to show its final
        // message.
        if (totalScore > 9999999)
        {
            totalScore = 9999999;
        }

        textScore.text = totalScore.ToString();

        // The interjection turns opaque white, scales up, then shrinks back to 1 while fading out
        // over secFadeOutInterjecttion.
        sequenceInterjection = DOTween.Sequence();
        sequenceInterjection.OnStart(() =>
        {
            textInterjection.color = Color.white;
        })
        .Append(textInterjection.rectTransform.DOScale(scaleChangeInterjection, secScaleChangeInterjectionLarge))
        .Append(textInterjection.rectTransform.DOScale(Vector3.one, secScaleChangeInterjectionSmall))
        .Join(textInterjection.DOFade(0, secFadeOutInterjecttion));
    }

    public void InitScore()
    {
        // Only the text is cleared; totalScore itself resets on the first hit of the next run.
        if (everOnceAddScore)
        {
            // 文字表示を消す
            textInterjection.text = string.Empty;

            // スコアを0に
            textScore.text = "0";
        }
    }

    public void ResetCombo()
    {
        combo = 0;
        // Multiplier chain starts over at 1 with the combo.
        scoreRate = 1;

        if(totalScore == 9999999)
        {
            textInterjection.text = "THANK YOU FOR PLAYING!";
        }
        else if (everOnceAddScore)
        {
            textInterjection.text = "RESULT";
        }

        // A hit's interjection still tweening would fade the text out again.
        sequenceInterjection.Kill(true);

        // 矢印表示
        textInterjection.DOFade(1, 0.25f);
        transformArrow.gameObject.SetActive(true);

        // ウォーカー初期化
        walker.InitPhase();

        // BGM停止
        bgmManager.BGMStop();
    }
}
