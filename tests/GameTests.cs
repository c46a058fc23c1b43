// Tests through the scene as example/ builds it, one world at a time.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new GameTests for each fact, so every test starts from a freshly built scene and
/// no state carries over between tests through this field.
/// </summary>
public class GameTests
{
    private readonly Scene scene = new Scene();

    /// <summary>
    /// Both positions are local, relative to the parent, and the edge values asserted below (8, -8,
    /// 7, -7) are in that space.
    /// </summary>
    private Vector3 PlayerPosition => scene.player.transform.localPosition;
    private Vector3 WalkerPosition => scene.walker.transform.localPosition;

    // Runs frames with nothing held until the condition holds.
    private void RunUntil(Func<bool> condition)
    {
        // The condition is checked before each frame, so no frame runs if it already holds. The
        // 600-frame bound turns a condition that never comes true into a failed assert rather than
        // an endless loop. The condition is called once more by the assert, so a condition with
        // side effects runs one extra time.
        for (int frame = 0; frame < 600 && !condition(); frame++)
        {
            scene.Hold(1);
        }
        Assert.True(condition());
    }

    // Walks onto the walker, jumps and falls onto it.
    private void Stomp()
    {
        // At the key speed measured in the movement test, 3.75 units per 45 frames, 48 frames move
        // the player 4 units left, onto x = -4, where the walker stands before combo 5.
        scene.Hold(48, "A");
        scene.Hold(1, "Space");
        // A change of the score text from "0" marks the first scored contact.
        RunUntil(() => scene.textScore.text != "0");
    }

    /// <summary>
    /// Calls AddTotalScore directly, so the combo rises with no jump or contact and tests reach
    /// high combos without playing them.
    /// </summary>
    private void AddHits(int count)
    {
        for (int hit = 0; hit < count; hit++)
        {
            scene.scoreManager.AddTotalScore();
        }
    }

    [Fact]
    public void SceneStartsWithFadeInTextsAndBobbingArrow()
    {
        Assert.Equal(6.06, scene.mainCamera.orthographicSize, 2);
        Assert.Equal("Fumu", scene.textInterjection.text);
        Assert.Equal("0", scene.textScore.text);

        // After 15 frames the panel is only part way through its fade and is still active.
        scene.Hold(15);
        Assert.InRange(scene.imageBlackPanel.color.a, 0.1f, 0.9f);
        Assert.True(scene.imageBlackPanel.gameObject.activeSelf);

        // Both extremes start at 3, so the bob is measured around that resting height: 0.1 above
        // and below.
        float lowest = 3;
        float highest = 3;
        for (int frame = 0; frame < 60; frame++)
        {
            scene.Hold(1);
            lowest = Math.Min(lowest, scene.transformArrow.localPosition.y);
            highest = Math.Max(highest, scene.transformArrow.localPosition.y);
        }
        Assert.Equal(2.9, lowest, 2);
        Assert.Equal(3.1, highest, 2);
        // By frame 75 the fade has finished and the panel is switched off.
        Assert.Equal(0, scene.imageBlackPanel.color.a);
        Assert.False(scene.imageBlackPanel.gameObject.activeSelf);
    }

    [Fact]
    public void KeysMoveThePlayerWithinTheEdgesAndBobItsBody()
    {
        scene.Hold(30);
        // After 30 idle frames the body rests at height 1.
        Assert.Equal(1, scene.transformBody.localPosition.y);

        scene.Hold(45, "D");
        // 45 frames cover 3.75 units, so the player moves 1/12 unit per frame. Holding D also
        // makes the body bob below its resting height.
        Assert.Equal(3.75, PlayerPosition.x, 3);
        Assert.Equal(1, scene.player.transform.localScale.x);
        Assert.True(scene.transformBody.localPosition.y < 0.95f);

        scene.Hold(1);
        // The body snapshot is taken one idle frame after release. The next 30 idle frames must
        // leave both the player and its body where they are.
        Vector3 body = scene.transformBody.localPosition;
        scene.Hold(30);
        Assert.Equal(3.75, PlayerPosition.x, 3);
        Assert.Equal(body, scene.transformBody.localPosition);

        scene.Hold(60, "D");
        // 60 more frames would reach 3.75 + 5 = 8.75, but x is held at the edge 8. The following
        // 240 frames would cover 20 units and stop at -8.
        Assert.Equal(8, PlayerPosition.x);
        scene.Hold(240, "A");
        Assert.Equal(-8, PlayerPosition.x);
        Assert.Equal(-1, scene.player.transform.localScale.x);
    }

    [Fact]
    public void OnScreenButtonsMoveAndJumpAndShowTheirLook()
    {
        (Image front, Image mark) left = scene.buttonImages["Left"];
        Assert.Equal(Scene.colorPullFront, left.front.color);

        scene.Hold(30, "Left");
        // The button moves at the same rate as the keys: 30 / 12 = 2.5 units.
        Assert.Equal(-2.5, PlayerPosition.x, 3);
        Assert.Equal(-1, scene.player.transform.localScale.x);
        Assert.Equal(Scene.colorPushFront, left.front.color);
        Assert.Equal(Scene.colorPushMark, left.mark.color);

        // Once the button is released, its front and mark go back to their pulled colours.
        scene.Hold(30);
        Assert.Equal(-2.5, PlayerPosition.x, 3);
        Assert.Equal(Scene.colorPullFront, left.front.color);
        Assert.Equal(Scene.colorPullMark, left.mark.color);

        scene.Hold(30, "Right");
        Assert.Equal(0, PlayerPosition.x, 3);

        scene.Hold(20, "Jump");
        Assert.True(PlayerPosition.y > 2.5f);
        Assert.Equal(Scene.colorPushFront, scene.buttonImages["Jump"].front.color);
    }

    [Fact]
    public void JumpFromTheGroundRisesJumpingHeightAndLands()
    {
        // One frame of Space starts the jump; it rises and lands with no key held.
        scene.Hold(1, "Space");
        float highest = 0;
        RunUntil(() =>
        {
            // The peak is recorded on each call of the condition, including RunUntil's final
            // check.
            highest = Math.Max(highest, PlayerPosition.y);
            return !scene.player.isJumping && !scene.player.isFalling;
        });
        Assert.Equal(3, highest, 3);
        Assert.Equal(0, PlayerPosition.y);
        // Once the player has landed, the eye sits at height 0.4.
        Assert.Equal(0.4, scene.transformEye.localPosition.y, 3);
    }

    [Fact]
    public void JumpAfterARunClearsTheResult()
    {
        Stomp();
        // Moving 5 units right takes the player off the walker, so its next landing is on the
        // ground and the run ends with the score still shown.
        scene.Hold(60, "D");
        RunUntil(() => scene.textInterjection.text == "RESULT");
        Assert.Equal("1", scene.textScore.text);

        scene.Hold(1, "Space");
        // A new jump clears the result and resets the score.
        Assert.Equal(string.Empty, scene.textInterjection.text);
        Assert.Equal("0", scene.textScore.text);
    }

    [Fact]
    public void SpaceInAFallSlowsItAndReleaseRestoresTheSpeed()
    {
        scene.Hold(1, "Space");
        // 44 frames after the jump starts, the player is already falling.
        scene.Hold(44);
        Assert.True(scene.player.isFalling);

        float y = PlayerPosition.y;
        scene.Hold(2, "Space");
        float slowStep = y - PlayerPosition.y;
        Assert.True(scene.smokeParticle.isPlaying);

        y = PlayerPosition.y;
        scene.Hold(2);
        float step = y - PlayerPosition.y;
        Assert.False(scene.smokeParticle.isPlaying);
        // Both steps are taken over two frames of the same fall. Holding Space makes each step a
        // quarter of the normal one.
        Assert.Equal(step / 4, slowStep, 4);
    }

    [Fact]
    public void StompScoresStartsTheMusicAndBounces()
    {
        Stomp();
        Assert.Equal("1", scene.textScore.text);
        Assert.True(scene.audioSourceSeFumu.isPlaying);
        Assert.True(scene.audioSourceBGM.isPlaying);
        Assert.False(scene.transformArrow.gameObject.activeSelf);
        Assert.True(scene.player.isJumping);

        float y = PlayerPosition.y;
        // After 24 frames the bounce has lifted the player more than 2 units, and the music plays
        // at half volume.
        scene.Hold(24);
        Assert.True(PlayerPosition.y > y + 2);
        Assert.Equal(0.5, scene.audioSourceBGM.volume, 3);
    }

    [Fact]
    public void ComboRaisesTheRateAndTheScoreIsCapped()
    {
        // Maps a combo count to the interjection shown on that hit and the points that hit adds.
        Dictionary<int, (string text, int rate)> expected = new Dictionary<int, (string text, int rate)>
        {
            [5] = ("GOOD.", 2),
            [15] = ("NICE!", 4),
            [30] = ("EXCELLENT!!", 16),
            [40] = ("WONDERFULL!!!", 64),
            [50] = ("FEVER!!!!", 512),
            [75] = ("SUPER FEVER!!!!!", 1024),
            [100] = ("HYPER FEVER!!!!!!", 2048),
        };
        int score = 0;
        for (int combo = 1; combo <= 100; combo++)
        {
            scene.scoreManager.AddTotalScore();
            // The points of each hit are derived from the change in the score text.
            int rate = int.Parse(scene.textScore.text) - score;
            score += rate;
            if (expected.ContainsKey(combo))
            {
                Assert.Equal(expected[combo], (scene.textInterjection.text, rate));
            }
            if (combo == 5)
            {
                // Hits 1 to 4 add 1 each and hit 5 adds 2, so the score is 4 + 2 = 6.
                Assert.Equal(6, score);
            }
        }

        // 5000 hits at a rate of at least 2048 add over 10,240,000 points, so the shown score
        // stops at the cap 9999999.
        AddHits(5000);
        Assert.Equal("9999999", scene.textScore.text);

        // With the score at its cap, a plain jump that lands ends the run with the closing
        // message.
        scene.Hold(1, "Space");
        RunUntil(() => !scene.player.isJumping && !scene.player.isFalling);
        Assert.Equal("THANK YOU FOR PLAYING!", scene.textInterjection.text);
    }

    [Fact]
    public void WalkerWalksAndTurnsAtTheEdgesFromCombo5()
    {
        AddHits(4);
        scene.Hold(60);
        // Below combo 5 the walker stays at its start x of -4.
        Assert.Equal(-4, WalkerPosition.x);

        AddHits(1);
        scene.Hold(780);
        // After the fifth hit it walks to the right edge and then back to the left one.
        Assert.Equal(7, WalkerPosition.x, 1);
        scene.Hold(960);
        Assert.Equal(-7, WalkerPosition.x, 1);
    }

    [Fact]
    public void WalkerPhasesChangeSizeHeightAndMovement()
    {
        (int combo, float scale, float y)[] phases = { (15, 1.75f, -2), (30, 1.5f, -1.5f), (40, 1.25f, -0.8f), (50, 1, 0) };
        int hits = 0;
        foreach ((int combo, float scale, float y) in phases)
        {
            // Adds only the hits still missing, since hits carries the combo from earlier phases.
            AddHits(combo - hits);
            hits = combo;
            scene.Hold(30);
            Assert.Equal(scale, scene.walker.transform.localScale.x, 3);
            Assert.Equal(y, WalkerPosition.y, 3);
            if (combo == 40)
            {
                // Stop-and-go: it stands from 1 s to 2 s after the phase starts, then walks.
                scene.Hold(40);
                float x = WalkerPosition.x;
                scene.Hold(50);
                Assert.Equal(x, WalkerPosition.x);
                scene.Hold(30);
                Assert.NotEqual(x, WalkerPosition.x);
            }
        }

        // Speed alternation: 3.5 until 1 s, then 1 until 2 s, then 3.5 again.
        scene.Hold(45);
        float start = WalkerPosition.x;
        scene.Hold(12);
        // 75 frames after combo 50, in the slow second, 12 frames at speed 1 cover 0.2. Frame 135
        // falls in the fast stretch, where 3.5 × 0.2 = 0.7.
        Assert.Equal(0.2, Math.Abs(WalkerPosition.x - start), 3);
        scene.Hold(48);
        start = WalkerPosition.x;
        scene.Hold(12);
        Assert.Equal(0.7, Math.Abs(WalkerPosition.x - start), 3);
    }

    [Fact]
    public void WalkerTurnsOnEveryThirdContactFromPhase6()
    {
        // 75 hits reach the combo-75 phase.
        AddHits(75);
        scene.Hold(1, "Space");
        List<bool> directionsRight = new List<bool>();
        string score = scene.textScore.text;
        for (int frame = 0; frame < 600 && directionsRight.Count < 3; frame++)
        {
            // Follows the walker in the air, so that each fall lands on it.
            float distance = WalkerPosition.x - PlayerPosition.x;
            // Outside a 0.1 dead zone the player steers toward the walker; inside it no key is
            // held.
            scene.Hold(1, distance > 0.1f ? "D" : distance < -0.1f ? "A" : "");
            if (scene.textScore.text != score)
            {
                score = scene.textScore.text;
                // A score change marks a contact, and one more frame shows which way the walker
                // now goes.
                float x = WalkerPosition.x;
                scene.Hold(1);
                directionsRight.Add(WalkerPosition.x > x);
            }
        }
        // The walker keeps its direction on the first two contacts and turns on the third.
        Assert.Equal(new[] { true, true, false }, directionsRight);
    }

    [Fact]
    public void LandingEndsTheRun()
    {
        Stomp();
        // The stomp plus 14 hits make combo 15, the first walker phase.
        AddHits(14);
        scene.Hold(30);
        Assert.Equal(1.75, scene.walker.transform.localScale.x, 3);
        string clip = scene.audioSourceBGM.clip.name;

        scene.Hold(60, "D");
        // The run ends on landing, and the arrow appears again.
        RunUntil(() => scene.transformArrow.gameObject.activeSelf);
        Assert.Equal("RESULT", scene.textInterjection.text);

        scene.Hold(30);
        // After the run the walker returns to scale 2 at y -2.5 and stands still. The music stops
        // at volume 0 with another clip loaded.
        Assert.Equal(2, scene.walker.transform.localScale.x);
        Assert.Equal(-2.5, WalkerPosition.y, 3);
        float x = WalkerPosition.x;
        scene.Hold(60);
        Assert.Equal(x, WalkerPosition.x);
        Assert.Equal(0, scene.audioSourceBGM.volume);
        Assert.False(scene.audioSourceBGM.isPlaying);
        Assert.NotEqual(clip, scene.audioSourceBGM.clip.name);

        // A run that ends just after a phase change leaves the walker standing at its start size.
        scene.Hold(1, "Space");
        // The 15 hits pass combo 15 while the player is still in the air, so the run ends just
        // after the phase change.
        scene.Hold(50);
        AddHits(15);
        RunUntil(() => !scene.player.isJumping && !scene.player.isFalling);
        x = WalkerPosition.x;
        scene.Hold(60);
        Assert.Equal(x, WalkerPosition.x);
        Assert.Equal(2, scene.walker.transform.localScale.x);
    }

    [Fact]
    public async Task WithOneClipEachRunEndsOnThatClip()
    {
        AudioClip clip = new AudioClip { name = "BGM1" };
        // Replaces the manager's private clip array with a single clip.
        Scene.SetField(scene.audioSourceBGM.GetComponent<BGMManager>(), "arrayAudioClipBGM", new[] { clip });

        // Two plain jumps end two runs; a draw that waits for another clip never returns.
        await Task.Run(() =>
        {
            for (int jump = 0; jump < 2; jump++)
            {
                scene.Hold(1, "Space");
                scene.Hold(90);
            }
        }).WaitAsync(TimeSpan.FromSeconds(10));
        // Same checks that it is the very instance that was set, not just a clip with the same
        // name.
        Assert.Same(clip, scene.audioSourceBGM.clip);
    }
}
