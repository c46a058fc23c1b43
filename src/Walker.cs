/*
 * Walks the enemy left and right between x = -8 and 8, turning at each edge, and its behavior
 * escalates through phase methods that ScoreManager calls at combo thresholds. Phases 2–5 stop
 * walking, tween the scale and height, and resume walking from the tweened spot in
 * CompleteSetPhase. Later phases add timers that toggle walking on and off or switch between a
 * slow and a fast speed, plus a counter that reverses direction after a set number of player
 * contacts. InitPhase stops all of this and tweens back to the default size and height.
 */
using DG.Tweening;
using UnityEngine;

public class Walker : MonoBehaviour
{
    private Transform cashedTransform;
    /// <summary>
    /// Working copy of the position. It must be re-read after any tween moves the transform, which
    /// CompleteSetPhase and the InitPhase completion both do.
    /// </summary>
    private Vector3 cashedLocalPosition;
    private bool isMoving;
    /// <summary>
    /// Stop/go timer: while enabled, walking toggles every limitTimerMoveStop seconds.
    /// </summary>
    private bool enableCheckTimerMoveStop;
    private float timerMoveStop;
    [SerializeField]
    private float limitTimerMoveStop;
    /// <summary>
    /// Speed timer: while enabled, the speed switches every limitTimerUpDownSpeed seconds.
    /// </summary>
    private bool enableCheckTimerUpDownSpeed;
    private float timerUpDownSpeed;
    [SerializeField]
    private float limitTimerUpDownSpeed;

    private Sequence sequencePhase;

    private bool enableCheckCountDirectionChange;
    private int countDirectionChange;
    [SerializeField]
    private int limitCountDirectionChange;

    private float secInitScale = 0.125f;
    /// <summary>
    /// Starting size and height, restored by InitPhase.
    /// </summary>
    private Vector3 scaleDefault = new Vector3(2, 2, 1);
    private float positionYDefault = -2.5f;

    private bool directionRight = true;
    private float speed = 1;
    private float rightSideLimitX = 8;
    private float leftSideLimitX = -8;

    private float secChangeScale = 0.25f;
    private Vector3 scalePhase2 = new Vector3(1.75f, 1.75f, 1);
    private float positionYPhase2 = -2;

    private Vector3 scalePhase3 = new Vector3(1.5f, 1.5f, 1);
    private float positionYPhase3 = -1.5f;
    
    private Vector3 scalePhase4 = new Vector3(1.25f, 1.25f, 1);
    private float positionYPhase4 = -0.8f;

    private void Start()
    {
        cashedTransform = GetComponent<Transform>();
        cashedLocalPosition = cashedTransform.localPosition;
    }

    private void Update()
    {
        // タイマー加算
        if (enableCheckTimerMoveStop)
        {
            // The timers accumulate only while their check is enabled.
            timerMoveStop += Time.deltaTime;
        }

        if (enableCheckTimerUpDownSpeed)
        {
            timerUpDownSpeed += Time.deltaTime;
        }

        if (isMoving)
        {
            // 移動
            if (directionRight)
            {
                cashedLocalPosition.x += speed * Time.deltaTime;
                // Clamps to the edge and reverses, so the walker bounces between the two limits.
                if(cashedLocalPosition.x > rightSideLimitX)
                {
                    cashedLocalPosition.x = rightSideLimitX;
                    directionRight = false;
                }
            }
            else
            {
                cashedLocalPosition.x -= speed * Time.deltaTime;
                if (cashedLocalPosition.x < leftSideLimitX)
                {
                    cashedLocalPosition.x = leftSideLimitX;
                    directionRight = true;
                }
            }
            // Writes the position only while walking, so a phase tween can move the transform
            // while stopped without being overwritten.
            cashedTransform.localPosition = cashedLocalPosition;
        }

        // 一時停止
        if (enableCheckTimerMoveStop && timerMoveStop > limitTimerMoveStop)
        {
            // Alternates walking and pausing; each toggle restarts the count.
            isMoving = !isMoving;
            timerMoveStop = 0;
        }

        // 上下移動速度変更
        if(enableCheckTimerUpDownSpeed && timerUpDownSpeed > limitTimerUpDownSpeed)
        {
            // Alternates between 1 and 3.5. Entering phase 5 at speed 3.5, the first switch drops
            // it to 1; in the last phase, speed 2 first becomes 3.5.
            if(speed > 2)
            {
                speed = 1;
            }
            else
            {
                speed = 3.5f;
            }

            timerUpDownSpeed = 0;
        }
    }

    public void SetPhase1()
    {
        // The first walk is rightward at speed 1, with no tween; InitPhase leaves the walker
        // stopped until this call.
        directionRight = true;
        speed = 1;
        isMoving = true;
    }

    public void SetPhase2()
    {
        // Walking stops for the 0.25 s shrink to 1.75 scale at y = -2 and resumes at the new speed
        // on completion.
        speed = 2;
        isMoving = false;

        sequencePhase = DOTween.Sequence();
        sequencePhase.Append(cashedTransform.DOScale(scalePhase2, secChangeScale))
            .Join(cashedTransform.DOLocalMoveY(positionYPhase2, secChangeScale))
            .OnComplete(CompleteSetPhase);
    }

    public void SetPhase3()
    {
        speed = 3;
        isMoving = false;

        sequencePhase = DOTween.Sequence();
        sequencePhase.Append(cashedTransform.DOScale(scalePhase3, secChangeScale))
            .Join(cashedTransform.DOLocalMoveY(positionYPhase3, secChangeScale))
            .OnComplete(CompleteSetPhase);
    }

    public void SetPhase4()
    {
        speed = 3.5f;
        isMoving = false;
        // Starts the stop/go timer from zero, so the first pause comes limitTimerMoveStop seconds
        // after this call.
        enableCheckTimerMoveStop = true;
        timerMoveStop = 0;

        sequencePhase = DOTween.Sequence();
        sequencePhase.Append(cashedTransform.DOScale(scalePhase4, secChangeScale))
            .Join(cashedTransform.DOLocalMoveY(positionYPhase4, secChangeScale))
            .OnComplete(CompleteSetPhase);
    }

    /// <summary>
    /// Speed is left as set by phase 4 (3.5). The stop/go timer is replaced by the speed timer, and
    /// the tween ends at scale 1 and y = 0.
    /// </summary>
    public void SetPhase5()
    {
        isMoving = false;
        enableCheckTimerMoveStop = false;
        enableCheckTimerUpDownSpeed = true;

        sequencePhase = DOTween.Sequence();
        sequencePhase.Append(cashedTransform.DOScale(Vector3.one, secChangeScale))
            .Join(cashedTransform.DOLocalMoveY(0, secChangeScale))
            .OnComplete(CompleteSetPhase);
    }

    /// <summary>
    /// No tween and no change to walking. The speed is fixed at 2, the speed timer is turned off,
    /// and player contacts begin counting toward a reversal.
    /// </summary>
    public void SetPhase6()
    {
        speed = 2;
        enableCheckTimerUpDownSpeed = false;

        enableCheckCountDirectionChange = true;
        countDirectionChange = 0;
    }

    public void SetLastPhase()
    {
        // Runs both timers together from zero, while the contact counter stays active.
        enableCheckTimerUpDownSpeed = true;
        enableCheckTimerMoveStop = true;
        timerMoveStop = 0;
        timerUpDownSpeed = 0;
    }

    private void CompleteSetPhase()
    {
        // Re-syncs the working copy with the tweened height before walking resumes; otherwise the
        // next Update would snap back to the old y.
        cashedLocalPosition = cashedTransform.localPosition;
        isMoving = true;
    }

    public void InitPhase()
    {
        isMoving = false;
        enableCheckTimerMoveStop = false;
        enableCheckTimerUpDownSpeed = false;
        enableCheckCountDirectionChange = false;

        // A phase change still tweening would start the walk again on completing.
        sequencePhase.Kill();
        sequencePhase = DOTween.Sequence();
        // Returns to scale 2 and y = -2.5 over 0.125 s. Completion only re-syncs the position, and
        // walking waits for SetPhase1.
        sequencePhase.Append(cashedTransform.DOScale(scaleDefault, secInitScale))
            .Join(cashedTransform.DOLocalMoveY(positionYDefault, secInitScale))
            .OnComplete(() =>
            {
                cashedLocalPosition = cashedTransform.localPosition;
            });
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player" && enableCheckCountDirectionChange)
        {
            countDirectionChange++;
            // Direction flips on every limitCountDirectionChange-th contact; with a limit of 3,
            // contacts 3, 6, 9 and so on reverse it.
            if(countDirectionChange == limitCountDirectionChange)
            {
                directionRight = !directionRight;
                countDirectionChange = 0;
            }
        }
    }
}
