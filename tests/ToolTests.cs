/*
 * Loads scenes through the GameTest helpers Start, Do and Get, then checks collider gizmo lines
 * printed to the console and the text shown by a dropdown sample.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ToolTests : GameTest
{
    [Fact]
    public void GizmosOutlineEveryBoxCircleAndPolygonCollider()
    {
        Start("Stage1");
        var output = new StringWriter();
        var console = Console.Out;
        // Output is redirected so the printed gizmo lines can be read, and the finally block
        // restores it even if Do throws.
        Console.SetOut(output);
        try { Do("gizmos"); }
        finally { Console.SetOut(console); }
        var lines = output.ToString().Split('\n');
        Assert.Equal(UnityEngine.Object.FindObjectsOfType<BoxCollider2D>().Length, lines.Count(l => l.StartsWith("Gizmo cube")));
        Assert.Single(lines, l => l.StartsWith("Gizmo circle") && l.Contains("radius 4"));
        // Substring(11, 44) skips the 11-character "Gizmo line " prefix and keeps both endpoints;
        // these three segments close one triangle.
        Assert.Equal(new[] { "(-21.00, 0.00, 0.00) to (-19.00, 0.00, 0.00)", "(-19.00, 0.00, 0.00) to (-20.00, 1.50, 0.00)", "(-20.00, 1.50, 0.00) to (-21.00, 0.00, 0.00)" },
            lines.Where(l => l.StartsWith("Gizmo line")).Select(l => l.Substring(11, 44)));
    }

    [Fact]
    public void TheDropdownSampleShowsTheSelectedValues()
    {
        Start("DropdownSample");
        Do("click Button");
        Assert.Equal("Error: Please make a selection", Get<TextMeshProUGUI>("Text").text);
        Do("set DropdownWithPlaceholder 2", "set Dropdown 1", "click Button");
        Assert.Equal("Selected values:\n1 - 2", Get<TextMeshProUGUI>("Text").text);
    }
}
