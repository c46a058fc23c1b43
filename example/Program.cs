// The start: builds the scene, then reads lines of "N key..." from standard input, holds those
// keys and on-screen buttons for N frames and prints a line of what a player would see.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene scene = new Scene();
        Console.WriteLine($"orthographicSize {scene.mainCamera.orthographicSize:0.00}, music {scene.audioSourceBGM.clip.name}");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A line is rejected whole if any word after the count is neither a key nor a button
            // name; "0" alone is accepted and, through Hold, only releases any held buttons
            // without advancing time.
            if (words.Length == 0 || !int.TryParse(words[0], out int frames) || frames < 0 || !words.Skip(1).All(scene.IsInput))
            {
                Console.WriteLine($"skipped \"{line}\": a line is a number of frames, then keys A, D, Space and buttons Left, Right, Jump");
                continue;
            }
            // Each line names everything held for its frames, so a button left off the next line
            // is released: "10 Left" then "10 D" presses Left, then releases it and holds key D.
            scene.Hold(frames, words.Skip(1).ToArray());
            Console.WriteLine(Describe(scene));
        }
    }

    private static string Describe(Scene scene)
    {
        Transform player = scene.player.transform;
        Transform walker = scene.walker.transform;
        // A button counts as pushed while its front image carries exactly colorPushFront, the
        // colour Scene hands to each Button.
        string[] pushed = scene.buttonImages.Where(button => button.Value.front.color.Equals(Scene.colorPushFront)).Select(button => button.Key).ToArray();
        // Facing is read from the sign of the player's x scale, and a negative scale prints left.
        return $"t {Time.time:0.00}"
            + $" | player x {player.localPosition.x:0.00} y {player.localPosition.y:0.00} facing {(player.localScale.x < 0 ? "left" : "right")}"
            + $" eye {scene.transformEye.localPosition.y:0.0} body {scene.transformBody.localPosition.y:0.00} smoke {OnOff(scene.smokeParticle.isPlaying)}"
            + $" | score {scene.textScore.text} \"{scene.textInterjection.text}\" alpha {scene.textInterjection.color.a:0.00}"
            + $" | arrow {OnOff(scene.transformArrow.gameObject.activeSelf)} panel {OnOff(scene.imageBlackPanel.gameObject.activeSelf)}"
            + $" | walker x {walker.localPosition.x:0.00} y {walker.localPosition.y:0.00} scale {walker.localScale.x:0.00}"
            + $" | music {scene.audioSourceBGM.clip.name} volume {scene.audioSourceBGM.volume:0.00} {(scene.audioSourceBGM.isPlaying ? "playing" : "stopped")}"
            + $" | pushed {(pushed.Length > 0 ? string.Join(" ", pushed) : "none")}";
    }

    private static string OnOff(bool on)
    {
        return on ? "on" : "off";
    }
}
