// The host's part that a Unity scene does: creates the objects, sets their serialized fields as
// the scene loader does, wires the on-screen buttons' event triggers and holds keys for frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    /// <summary>
    /// These colours go into every Button's serialized fields in CreateButton; Program lists a
    /// button as pushed by comparing its front colour with colorPushFront, so both depend on this
    /// value.
    /// </summary>
    public static readonly Color colorPushFront = new Color(1, 0.8f, 0.2f);
    public static readonly Color colorPushMark = new Color(1, 1, 1);
    public static readonly Color colorPullFront = new Color(0.6f, 0.6f, 0.6f);
    public static readonly Color colorPullMark = new Color(0.3f, 0.3f, 0.3f);
    public static readonly Color colorPullBackground = new Color(0.2f, 0.2f, 0.2f, 0.5f);

    public readonly Camera mainCamera;
    public readonly AudioSource audioSourceBGM;
    public readonly Transform transformArrow;
    public readonly Text textScore;
    public readonly Text textInterjection;
    public readonly Image imageBlackPanel;
    public readonly ScoreManager scoreManager;
    public readonly Player player;
    public readonly AudioSource audioSourceSeFumu;
    public readonly Transform transformBody;
    public readonly Transform transformEye;
    public readonly ParticleSystem smokeParticle;
    public readonly Walker walker;
    // Front and mark images of the on-screen buttons, by name.
    public readonly Dictionary<string, (Image front, Image mark)> buttonImages = new Dictionary<string, (Image front, Image mark)>();

    // What pressing and releasing each on-screen button calls.
    private readonly Dictionary<string, (Action push, Action pull)> eventTriggers = new Dictionary<string, (Action push, Action pull)>();
    /// <summary>
    /// Names of on-screen buttons held after the last Hold call; comparing against it makes Hold
    /// fire push only on the press and pull only on the release.
    /// </summary>
    private readonly HashSet<string> buttonsHeld = new HashSet<string>();

    // Builds a fresh world and wakes it, as loading the scene does.
    public Scene()
    {
        // The engine's world is static, so this must run before any object is made: it drops the
        // objects of any earlier Scene, whose behaviours would otherwise keep updating.
        Engine.NewWorld();

        mainCamera = Create<Camera>("Main Camera");
        mainCamera.aspect = 16f / 9;

        audioSourceBGM = Create<AudioSource>("BGM");
        audioSourceBGM.volume = 0;
        BGMManager bgmManager = audioSourceBGM.gameObject.AddComponent<BGMManager>();
        AudioClip[] clips = { new AudioClip { name = "BGM1" }, new AudioClip { name = "BGM2" }, new AudioClip { name = "BGM3" } };
        // Each SetField call writes one serialized field by its exact name before Engine.Wake, so
        // Awake and Start already see every value set here.
        SetField(bgmManager, "arrayAudioClipBGM", clips);

        walker = Create<Walker>("Walker", -4, -2.5f);
        walker.gameObject.tag = "Walker";
        walker.transform.localScale = new Vector3(2, 2, 1);
        BoxCollider2D walkerCollider = walker.gameObject.AddComponent<BoxCollider2D>();
        walkerCollider.size = new Vector2(1, 1.25f);
        // With the 2x scale the collider is measured scaled: centre y -2.5 + 0.75 x 2 = -1, size 2
        // by 2.5, so it covers x -5 to -3 and y -2.25 to 0.25.
        walkerCollider.offset = new Vector2(0, 0.75f);
        SetField(walker, "limitTimerMoveStop", 1f);
        SetField(walker, "limitTimerUpDownSpeed", 1f);
        SetField(walker, "limitCountDirectionChange", 3);

        transformArrow = Create<Transform>("Arrow", 0, 3);
        textScore = Create<Text>("Score");
        textInterjection = Create<Text>("Interjection");
        imageBlackPanel = Create<Image>("Black Panel");
        imageBlackPanel.color = new Color(0, 0, 0, 1);
        scoreManager = Create<ScoreManager>("Score Manager");
        SetField(scoreManager, "limitXPosition", 9f);
        SetField(scoreManager, "mainCamera", mainCamera);
        SetField(scoreManager, "bgmManager", bgmManager);
        SetField(scoreManager, "walker", walker);
        SetField(scoreManager, "transformArrow", transformArrow);
        SetField(scoreManager, "textScore", textScore);
        SetField(scoreManager, "textInterjection", textInterjection);
        SetField(scoreManager, "scaleChangeInterjection", new Vector3(1.5f, 1.5f, 1));
        SetField(scoreManager, "secScaleChangeInterjectionLarge", 0.1f);
        SetField(scoreManager, "secScaleChangeInterjectionSmall", 0.1f);
        SetField(scoreManager, "secFadeOutInterjecttion", 0.5f);
        SetField(scoreManager, "imageBlackPanel", imageBlackPanel);
        SetField(scoreManager, "secFadeInBlackPanel", 0.5f);
        SetField(scoreManager, "canvasBackgroundPanel", Create<Image>("Background Panel"));
        SetField(scoreManager, "canvasButtonPanel", Create<Image>("Button Panel"));

        // The Player object is made through Create<AudioSource>; the Rigidbody2D lets its default
        // 1 by 1 collider at the origin raise trigger contacts, which the engine reports only when
        // one side has a simulated Rigidbody2D.
        audioSourceSeFumu = Create<AudioSource>("Player");
        GameObject playerObject = audioSourceSeFumu.gameObject;
        playerObject.tag = "Player";
        playerObject.AddComponent<Rigidbody2D>();
        playerObject.AddComponent<BoxCollider2D>();
        player = playerObject.AddComponent<Player>();
        // Body, Eye, Smoke and the effect are separate top-level objects, not children of the
        // player; the Player reaches them only through its fields.
        transformBody = Create<Transform>("Body", 0, 1);
        transformEye = Create<Transform>("Eye");
        smokeParticle = Create<ParticleSystem>("Smoke");
        SpriteRenderer fumuEffect = Create<SpriteRenderer>("Fumu Effect");
        SetField(player, "transformBody", transformBody);
        SetField(player, "secAnimationBody", 0.25f);
        SetField(player, "speed", 5f);
        SetField(player, "transformEye", transformEye);
        SetField(player, "jumpingHeight", 3f);
        SetField(player, "mSecJumpingTime", 0.4f);
        // The jump curve rises smoothly from 0 to 1 and the fall curve drops from 1 to 0; at time
        // 0.5 each evaluates to 0.5.
        SetField(player, "jumpingSpeedCurve", AnimationCurve.EaseInOut(0, 0, 1, 1));
        SetField(player, "mSecFallingTime", 0.6f);
        SetField(player, "mSecAddSpeedTime", 0.3f);
        SetField(player, "fallingSpeedCurve", AnimationCurve.EaseInOut(0, 1, 1, 0));
        SetField(player, "smokeParticle", smokeParticle);
        SetField(player, "scoreManager", scoreManager);
        SetField(player, "transformFumuEffect", fumuEffect.transform);
        SetField(player, "sprRendererFumuEffect", fumuEffect);
        SetField(player, "scaleTweenEffect", new Vector3(2, 2, 1));
        SetField(player, "secTweenEffect", 0.3f);

        Button left = CreateButton("Left");
        Button right = CreateButton("Right");
        Button jump = CreateButton("Jump");
        // Pressing Left first recolours its Button, then asks the player to move with false, Right
        // with true; releasing either calls the same PullMoveButton.
        eventTriggers["Left"] = (() => { left.Push(); player.PushMoveButton(false); }, () => { left.Pull(); player.PullMoveButton(); });
        eventTriggers["Right"] = (() => { right.Push(); player.PushMoveButton(true); }, () => { right.Pull(); player.PullMoveButton(); });
        eventTriggers["Jump"] = (() => { jump.Push(); player.PushJumpButton(); }, () => { jump.Pull(); player.PullJumpButton(); });

        // Waking comes last, after every field is set; a behaviour added later wakes at the start
        // of the next Engine.Frame instead.
        Engine.Wake();
    }

    // A key (A, D, Space) or an on-screen button (Left, Right, Jump).
    public bool IsInput(string name)
    {
        // Names are checked case-sensitively against the KeyCode names and the trigger keys, so
        // space or left are rejected.
        return Enum.IsDefined(typeof(KeyCode), name) || eventTriggers.ContainsKey(name);
    }

    // Holds these keys and on-screen buttons for a number of frames; a button pressed or released
    // since the last call fires its event trigger first.
    public void Hold(int frames, params string[] names)
    {
        foreach (KeyValuePair<string, (Action push, Action pull)> trigger in eventTriggers)
        {
            bool pressed = names.Contains(trigger.Key);
            // A button still pressed from the last call fires nothing; one newly pressed is added
            // and fires push, one no longer named is removed and fires pull.
            if (pressed && buttonsHeld.Add(trigger.Key))
            {
                trigger.Value.push();
            }
            else if (!pressed && buttonsHeld.Remove(trigger.Key))
            {
                trigger.Value.pull();
            }
        }
        // Keys, unlike buttons, are resent every frame; since Input keeps the last frame's keys
        // across calls, "5 Space" then "5 Space" makes GetKeyDown(Space) true only on the first of
        // the ten frames.
        KeyCode[] keys = names.Where(name => Enum.IsDefined(typeof(KeyCode), name)).Select(Enum.Parse<KeyCode>).ToArray();
        // With zero frames no time passes, though the button triggers above have already fired.
        for (int frame = 0; frame < frames; frame++)
        {
            Engine.Frame(keys);
        }
    }

    private static T Create<T>(string name, float x = 0, float y = 0) where T : Component, new()
    {
        GameObject gameObject = new GameObject(name);
        // UI objects carry a RectTransform.
        if (typeof(Graphic).IsAssignableFrom(typeof(T)))
        {
            gameObject.AddComponent<RectTransform>();
        }
        gameObject.transform.localPosition = new Vector3(x, y);
        // Looking for an existing component first lets Create<Transform> return the object's own
        // Transform instead of adding a second one.
        return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
    }

    // A background image with the Button, and front and mark images.
    private Button CreateButton(string name)
    {
        Image front = Create<Image>(name + " Front");
        Image mark = Create<Image>(name + " Mark");
        buttonImages[name] = (front, mark);
        // The Button sits on a third Image named just with the button's name; the front and mark
        // images are separate objects reached only through its fields.
        Button button = Create<Image>(name).gameObject.AddComponent<Button>();
        SetField(button, "imageFront", front);
        SetField(button, "imageMark", mark);
        SetField(button, "colorPushFront", colorPushFront);
        SetField(button, "colorPushMark", colorPushMark);
        SetField(button, "colorPullFront", colorPullFront);
        SetField(button, "colorPullMark", colorPullMark);
        SetField(button, "colorPullBackground", colorPullBackground);
        return button;
    }

    // Sets a [SerializeField] field, private ones too, as the scene loader does.
    public static void SetField(Component component, string field, object value)
    {
        // Only non-public instance fields visible on the component's own type are found; a public,
        // inherited private or misspelt name makes GetField return null and SetValue then throws a
        // NullReferenceException.
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
    }
}
