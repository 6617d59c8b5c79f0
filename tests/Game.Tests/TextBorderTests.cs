/*
 * Checks that a text border is built once: eight black copies of the title text lie around it and
 * have no copies of their own, while the title stays white.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class TextBorderTests
{
    [Fact]
    public void EightTintedCopiesOutlineTheTextOnce()
    {
        Play.Scene("TestTextBorder");
        // Gives the border time to be built before the copies are counted.
        Host.Run(0.2f);
        var title = Device.FindPath("Title").transform;
        var copies = title.GetComponentsInChildren<TextMeshPro>().Where(t => t.transform != title).ToList();
        Assert.Equal(8, copies.Count);
        Assert.All(copies, c =>
        {
            Assert.Equal("Score", c.text);
            Assert.Equal(Color.black, c.color);
            // No children under a copy means the border was not applied to the copies again.
            Assert.Equal(0, c.transform.childCount);
            var d = c.transform.position - title.position;
            // Each copy lies on a square 0.1 out from the title, on a corner such as (0.1, 0.1) or
            // on a side such as (0.1, 0).
            Assert.Equal(0.1f, Mathf.Max(Mathf.Abs(d.x), Mathf.Abs(d.y)), 3);
        });
        Assert.Equal(Color.white, title.GetComponent<TextMeshPro>().color);
    }
}
