/*
 * Tests a TypingText component: with game time stopped it still reveals one character per frame
 * and raises Done once after the text is complete, and at a slower speed it holds each character
 * until that character is due. Each test loads the TestTypingText scene into a fresh engine.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

public class TypingTextTests
{
    [Fact]
    public void OneCharacterAFrameEvenWhilePausedThenDoneOnce()
    {
        // 0.02 s a character is faster than the frames, and it runs on real time.
        Play.Scene("TestTypingText");
        Time.timeScale = 0;
        var typing = Object.FindObjectOfType<TypingText>();
        int done = 0;
        // Done is counted to show it fires exactly once, and only after the frame that shows the
        // last character.
        typing.Done += () => done++;
        typing.SetText("Hey");
        var content = typing.GetComponent<TextMeshPro>();
        foreach (var expected in new[] { "H", "He", "Hey" })
        {
            Host.Frame();
            Assert.Equal(expected, content.text);
        }
        Assert.Equal(0, done);
        Host.Run(1);
        Assert.Equal(1, done);
        Assert.Equal("Hey", content.text);
    }

    [Fact]
    public void ASlowerSpeedWaitsForEachCharacter()
    {
        // 0.08 s a character: due after 0, 0.08 and 0.16 s, i.e. in frames 1, 3 and 5.
        Play.Scene("TestTypingText");
        var typing = Object.FindObjectOfType<TypingText>();
        typing.SetText("abc", 0.08f);
        var shown = new List<string>();
        // Every frame's text is recorded, so the repeated entries show the wait between
        // characters.
        for (int i = 0; i < 5; i++)
        {
            Host.Frame();
            shown.Add(typing.GetComponent<TextMeshPro>().text);
        }
        Assert.Equal(new[] { "a", "a", "ab", "ab", "abc" }, shown);
    }
}
