/*
 * Moves the player with the A/D keys or on-screen buttons, raises it along a jump curve by a fixed
 * height, then lowers it along a fall curve until y drops below 0. Holding Space or the jump
 * button during the fall slows it. All motion is accumulated in cashedLocalPosition and written to
 * the transform once at the end of Update. A trigger contact with a Walker-tagged collider while
 * falling plays a sound and an effect, adds score through ScoreManager and starts a new jump from
 * the current height, so hits chain upward. Reaching the ground ends the run through
 * ScoreManager.ResetCombo.
 */
using DG.Tweening;
using UnityEngine;

public class Player : MonoBehaviour
{
    private Transform cashedTransform;
    /// <summary>
    /// Working copy of the position; Update and the trigger handler edit it, and it is assigned to
    /// the transform once per frame.
    /// </summary>
    private Vector3 cashedLocalPosition;
    private AudioSource audioSourceSeFumu;
    private Rigidbody2D cashedRigidbody;
    /// <summary>
    /// Id of the body bob sequence, so DOTween.Play and Pause by id can start and stop it from
    /// Update and the button handlers.
    /// </summary>
    private string sequenceIdBody = "Body";

    [Header("------ Move Animation ------")]
    [SerializeField]
    private Transform transformBody;
    [SerializeField]
    private float secAnimationBody;
    private Sequence sequenceBody;

    [Header("------ Move ------")]
    [SerializeField]
    private float speed;
    private bool isMoving;
    private bool directionRight = true;

    /// <summary>
    /// Mirrors the character horizontally when facing left; the two-argument constructor leaves z
    /// at 0.
    /// </summary>
    private Vector3 scaleMinusOne = new Vector3(-1, 1);

    [Header("------ Eye Animation ------")]
    [SerializeField]
    private Transform transformEye;
    private Vector3 cashedLocalPositionEye;
    /// <summary>
    /// Eye heights: top while rising, center at rest, bottom while falling.
    /// </summary>
    private float positionEyeTop = 0.5f;
    private float positionEyeCenter = 0.4f;
    private float positionEyeBottom = 0.3f;

    [Header("------ Jump ------")]
    [SerializeField]
    private float jumpingHeight;
    /// <summary>
    /// Compared with differences of Time.time, so the value is in seconds.
    /// </summary>
    [SerializeField]
    private float mSecJumpingTime;
    [SerializeField]
    private AnimationCurve jumpingSpeedCurve;
    /// <summary>
    /// isJumping and isFalling are never both true: a jump starts only when both are false, and
    /// every transition clears one flag as it sets the other.
    /// </summary>
    public bool isJumping;
    private float targetHeight;

    [Header("------ Fall ------")]
    [SerializeField]
    private float mSecFallingTime;
    [SerializeField]
    private float mSecAddSpeedTime;
    [SerializeField]
    private AnimationCurve fallingSpeedCurve;
    public bool isFalling;
    /// <summary>
    /// Per-frame height change. During a fall it keeps its last value after mSecAddSpeedTime, so
    /// the descent continues at that fixed step per frame.
    /// </summary>
    private float addLocalPositionY;
    /// <summary>
    /// Time.time when the current jump or fall began; the normalized times below are measured from
    /// it.
    /// </summary>
    private float mSecStartJumpingAndFallingTime;
    private float mSecJumpAndFallOneBeforeTime;
    private float mSecJumpAndFallCurrentTime;

    [Header("------ Fall Animation ------")]
    [SerializeField]
    private ParticleSystem smokeParticle;

    [Header("------ Score ------")]
    [SerializeField]
    private ScoreManager scoreManager;

    [Header("------ Effect ------")]
    [SerializeField]
    private Transform transformFumuEffect;
    [SerializeField]
    private SpriteRenderer sprRendererFumuEffect;
    [SerializeField]
    private Vector3 scaleTweenEffect;
    [SerializeField]
    private float secTweenEffect;
    private Sequence sequenceFumuEffect;

    /// <summary>
    /// Multiplier on each fall step: 1 normally, 0.25 while the slow-down input is held.
    /// </summary>
    private float fallSpeedRate = 1;

    /// <summary>
    /// True only between landing at y = 0 and the next jump; the first jump from the ground clears
    /// the score display.
    /// </summary>
    private bool onGround = true;

    private void Awake()
    {
        cashedTransform = this.GetComponent<Transform>();
        cashedLocalPosition = cashedTransform.localPosition;

        // 音初期化
        audioSourceSeFumu = this.GetComponent<AudioSource>();
        audioSourceSeFumu.volume = 0.7f;

        // 落下時の加速度を無しに
        cashedRigidbody = this.GetComponent<Rigidbody2D>();
        cashedRigidbody.simulated = false;

        onGround = true;
    }

    private void Start()
    {
        cashedLocalPositionEye = transformEye.localPosition;
        cashedLocalPositionEye.y = positionEyeCenter;
        transformEye.localPosition = cashedLocalPositionEye;

        // 体移動を一時停止
        sequenceBody = DOTween.Sequence();
        // Bobs the body between local y 0.9 and 1.0, each leg lasting secAnimationBody, looping
        // forever; it is paused at once and plays only while moving.
        sequenceBody.Append(transformBody.DOLocalMoveY(0.9f, secAnimationBody).SetEase(Ease.Linear))
            .Append(transformBody.DOLocalMoveY(1.0f, secAnimationBody).SetEase(Ease.Linear))
            .SetId(sequenceIdBody).SetLoops(-1);
        DOTween.Pause(sequenceIdBody);
    }

    void Update()
    {
        // If both keys are held, D wins. Releasing one key while the other is still held stays in
        // this branch, so the bob keeps playing.
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.A))
        {
            DOTween.Play(sequenceIdBody);
            isMoving = true;

            if (Input.GetKey(KeyCode.D))
            {
                directionRight = true;
                cashedTransform.localScale = Vector3.one;
            }
            else
            {
                directionRight = false;
                cashedTransform.localScale = scaleMinusOne;
            }
        }
        else if (Input.GetKeyUp(KeyCode.D) || Input.GetKeyUp(KeyCode.A))
        {
            DOTween.Pause(sequenceIdBody);
            isMoving = false;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // A new jump can start only from rest: not rising and not falling.
            if (!isFalling && !isJumping)
            {
                // ジャンプ開始
                if (onGround)
                {
                    scoreManager.InitScore();
                    onGround = false;
                }

                // 目をジャンプ時の表情に
                cashedLocalPositionEye.y = positionEyeTop;
                transformEye.localPosition = cashedLocalPositionEye;

                isJumping = true;
                // The end of the rise snaps to this exact height, so curve sampling between frames
                // cannot leave the peak short or high.
                targetHeight = cashedLocalPosition.y + jumpingHeight;
                mSecStartJumpingAndFallingTime = Time.time;
            }
        }

        if (isMoving)
        {
            // 移動
            if (directionRight)
            {
                cashedLocalPosition.x += speed * Time.deltaTime;
                // Clamps x to [-8, 8], the same bounds the Walker uses.
                if (cashedLocalPosition.x > 8)
                {
                    cashedLocalPosition.x = 8;
                }
            }
            else
            {
                cashedLocalPosition.x -= speed * Time.deltaTime;
                if (cashedLocalPosition.x < -8)
                {
                    cashedLocalPosition.x = -8;
                }
            }
        }

        // ジャンプ
        if (isJumping)
        {
            // 高度を現在の高度に+AnimationCurveより算出した値を加算
            mSecJumpAndFallCurrentTime = (Time.time - mSecStartJumpingAndFallingTime) / mSecJumpingTime;
            // Adds the curve's increase since the previous frame, scaled by jumpingHeight. For
            // example, with jumpingHeight 3 and curve values 0.36 and 0.75 at t = 0.2 and t = 0.5,
            // this frame rises 1.17. The previous-time value must be 0 when a jump starts, so
            // every exit path resets it.
            addLocalPositionY = (jumpingSpeedCurve.Evaluate(mSecJumpAndFallCurrentTime) - jumpingSpeedCurve.Evaluate(mSecJumpAndFallOneBeforeTime)) * jumpingHeight;
            mSecJumpAndFallOneBeforeTime = mSecJumpAndFallCurrentTime;
            cashedLocalPosition.y += addLocalPositionY;

            // ジャンプ完了
            if (Time.time - mSecStartJumpingAndFallingTime >= mSecJumpingTime)
            {
                // 目を落下時の表情に
                cashedLocalPositionEye.y = positionEyeBottom;
                transformEye.localPosition = cashedLocalPositionEye;

                isJumping = false;
                cashedLocalPosition.y = targetHeight;
                mSecJumpAndFallCurrentTime = 0;
                mSecJumpAndFallOneBeforeTime = 0;

                // 落下開始
                isFalling = true;
                // Physics is simulated only for the fall; the landing branch and the stomp branch
                // turn it off again.
                cashedRigidbody.simulated = true;
                mSecStartJumpingAndFallingTime = Time.time;

                // 落下速度初期化
                fallSpeedRate = 1;
            }
        }

        // 落下
        if (isFalling)
        {
            // 落下加速
            if (Input.GetKeyDown(KeyCode.Space))
            {
                smokeParticle.Play();
                fallSpeedRate = 0.25f;
            }
            else if (Input.GetKeyUp(KeyCode.Space))
            {
                smokeParticle.Stop();
                fallSpeedRate = 1;
            }

            // The step is recomputed from the curve only during the first mSecAddSpeedTime
            // seconds, normalized by mSecFallingTime. After that the last step repeats every
            // frame.
            if (Time.time - mSecStartJumpingAndFallingTime < mSecAddSpeedTime)
            {
                // 高度を現在の高度に+AnimationCurveより算出した値を減算
                mSecJumpAndFallCurrentTime = (Time.time - mSecStartJumpingAndFallingTime) / mSecFallingTime;
                // The drop this frame is the curve's decrease between the previous and current
                // normalized time, times jumpingHeight.
                addLocalPositionY = (fallingSpeedCurve.Evaluate(mSecJumpAndFallOneBeforeTime) - fallingSpeedCurve.Evaluate(mSecJumpAndFallCurrentTime)) * jumpingHeight;
                mSecJumpAndFallOneBeforeTime = mSecJumpAndFallCurrentTime;
            }
            // With a step of 0.2 and the slow rate of 0.25, the character drops only 0.05 this
            // frame.
            cashedLocalPosition.y -= addLocalPositionY * fallSpeedRate;

            // 落下完了
            if (cashedLocalPosition.y < 0)
            {
                onGround = true;
                smokeParticle.Stop();
                scoreManager.ResetCombo();

                // 目を通常時の表情に
                cashedLocalPositionEye.y = positionEyeCenter;
                transformEye.localPosition = cashedLocalPositionEye;

                isFalling = false;
                cashedRigidbody.simulated = false;
                cashedLocalPosition.y = 0;
                mSecJumpAndFallCurrentTime = 0;
                mSecJumpAndFallOneBeforeTime = 0;
            }
        }

        // 座標をlocalPositionに適用
        cashedTransform.localPosition = cashedLocalPosition;

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Walker")
        {
            Debug.Log("hit tag name Walker.");
            // Contacts while rising or at rest are ignored; only a falling player stomps.
            if (isFalling)
            {
                audioSourceSeFumu.Play();

                // Places the effect at the player's current local position.
                transformFumuEffect.localPosition = cashedLocalPosition;

                // フムエフェクト
                sequenceFumuEffect = DOTween.Sequence();
                // OnStart resets the effect to zero scale and opaque white for each stomp. The
                // effect then grows to scaleTweenEffect while fading to transparent over
                // secTweenEffect.
                sequenceFumuEffect.OnStart(() =>
                {
                    transformFumuEffect.localScale = new Vector3(0, 0, 1);
                    sprRendererFumuEffect.color = Color.white;
                })
                .Append(transformFumuEffect.DOScale(scaleTweenEffect, secTweenEffect))
                .Join(sprRendererFumuEffect.DOFade(0, secTweenEffect));


                scoreManager.AddTotalScore();


                smokeParticle.Stop();

                // 目をジャンプ時の表情に
                cashedLocalPositionEye.y = positionEyeTop;
                transformEye.localPosition = cashedLocalPositionEye;

                // Restarts the jump state machine from the stomp height, so the next peak is
                // jumpingHeight above where the hit happened.
                mSecJumpAndFallCurrentTime = 0;
                mSecJumpAndFallOneBeforeTime = 0;

                mSecStartJumpingAndFallingTime = Time.time;
                targetHeight = cashedLocalPosition.y + jumpingHeight;
                isJumping = true;

                isFalling = false;
                // Physics stays off until this new rise ends.
                cashedRigidbody.simulated = false;
            }
        }
    }

    // ボタン押下時の取扱

    public void PushMoveButton(bool isRightButton)
    {
        // 移動ボタン押下時
        DOTween.Play(sequenceIdBody);
        // On-screen equivalent of holding A or D; the direction comes from the parameter, not from
        // key state.
        isMoving = true;
        directionRight = isRightButton;

        if (isRightButton)
        {
            cashedTransform.localScale = Vector3.one;
        }
        else
        {
            cashedTransform.localScale = scaleMinusOne;
        }
    }

    public void PullMoveButton()
    {
        // 移動ボタンから指を離したとき
        DOTween.Pause(sequenceIdBody);
        // Stops movement in both directions regardless of which keys are held.
        isMoving = false;
    }

    public void PushJumpButton()
    {
        // Same start rule as the Space key. During a fall the press slows the descent instead;
        // during the rise it does nothing.
        if (!isFalling && !isJumping)
        {
            // ジャンプ開始
            if (onGround)
            {
                scoreManager.InitScore();
                onGround = false;
            }

            // 目をジャンプ時の表情に
            cashedLocalPositionEye.y = positionEyeTop;
            transformEye.localPosition = cashedLocalPositionEye;

            isJumping = true;
            targetHeight = cashedLocalPosition.y + jumpingHeight;
            mSecStartJumpingAndFallingTime = Time.time;
        }
        else if (isFalling)
        {
            // 落下中の場合は低速化
            smokeParticle.Play();
            fallSpeedRate = 0.25f;
        }
    }

    public void PullJumpButton()
    {
        // Restores full fall speed only mid-fall; each new fall also starts at rate 1.
        if (isFalling)
        {
            smokeParticle.Stop();
            fallSpeedRate = 1;
        }
    }
}
