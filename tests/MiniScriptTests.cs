/*
 * Runs a MiniMonoBehaviour's three small scripts and checks what they write to user data and the
 * Text. Each line is index, op and arguments. The start script runs to EXIT on the first frame,
 * the update script runs each frame, and the click script runs on OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

public class MiniScriptTests
{
    [Fact]
    public void StartScriptRunsToExitThenUpdateEachFrameAndClickScript()
    {
        Harness.Fresh();
        var go = new GameObject("mini");
        var text = go.AddComponent<Text>();
        var mini = go.AddComponent<MiniMonoBehaviour>();
        // Traced: a = 1 + arr_1 (5) = 6, arr_MAX counts the two elements, c = 6 > 5, and the
        // asserts expect r to end as "big".
        mini.startProgram = "0,VAR,a,1\n1,ARY,arr,4,5\n2,CALC,a,a,+,arr_1\n3,CALC,c,a,>,5\n4,IF,c,4,6\n5,VAR,r,big\n6,GOTO,7,,\n7,VAR,r,small\n8,VAR,n,0\n9,UI_TEXT,hello\n10,EXIT";
        mini.updateProgram = "0,CALC,n,n,+,1\n1,EXIT";
        mini.clickUpdateProgram = "0,VAR,clicked,yes\n1,EXIT";

        Host.Frame();
        Assert.Equal("6", User.GetData("a"));
        Assert.Equal("2", User.GetData("arr_MAX"));
        Assert.Equal("big", User.GetData("r"));
        Assert.Equal("hello", text.text);
        // n is 1 after the first frame, so the update script runs in the same frame the start
        // script ends.
        Assert.Equal("1", User.GetData("n"));
        Host.Frames(2);
        Assert.Equal("3", User.GetData("n"));

        Host.Send("mini", "OnClick");
        Assert.Equal("yes", User.GetData("clicked"));
        Host.Frame();
        // The click script does not stop the update script, which takes n from 3 to 4 on the next
        // frame.
        Assert.Equal("4", User.GetData("n"));
        Assert.Empty(Host.errors);
    }
}
