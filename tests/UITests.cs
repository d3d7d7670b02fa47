/*
 * Tests the game's UI components and helpers in a started game. BannerSlider is built from a
 * prefab with two banner objects, A and B, which are reused as pages go by. Its show and hide
 * events go to one Lua function bound to two self tables, so TakeLog returns a readable history
 * such as "hide A 0, show A 2". The other tests cover LuaScrollRect's callback, LinearGraphImage's
 * labels and mesh, TransformUtil's position, scale, flip and depth helpers, TransformRegister,
 * CameraUtil, and the screen, mouse and coroutine components, restoring global screen and input
 * state afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DragonBones;
using Game;
using TMPro;
using TouchScript.InputSources;
using UnityEngine;
using UnityEngine.UI;
using XLua;
using Xunit;

[Collection("Game")]
public class UITests
{
    // A Lua listener appending "tag a b" to ui (a GameObject by name), and tables for two tags.
    private static object[] LuaLog() => TestGame.Lua("ui = {} return function(self, a, b) ui[#ui + 1] = " +
        "self.tag .. ' ' .. (type(a) == 'number' and a or a.name) .. ' ' .. b end, {tag = 'show'}, {tag = 'hide'}");

    /// <summary>
    /// Joins the entries with ", " and empties ui, so each call returns only what happened since
    /// the last.
    /// </summary>
    private static string TakeLog() => (string)TestGame.Lua("local s = table.concat(ui, ', ') ui = {} return s")[0];

    private static RectTransform UI(string name, GameObject parent = null)
    {
        // Without a parent the object comes from Host.NewPrefab; worldPositionStays false keeps
        // local values when parenting.
        var go = parent == null ? Host.NewPrefab(name) : new GameObject(name);
        go.AddComponent<RectTransform>().SetParent(parent?.transform, false);
        return (RectTransform)go.transform;
    }

    // A slider made from a prefab, 750 x 300, its banners named A and B, listened to from Lua.
    private static BannerSlider NewSlider(bool vertical, bool loop)
    {
        var prefab = UI("Slider").gameObject;
        var s = prefab.AddComponent<BannerSlider>();
        (s.containerTransform, s.pointContainerTransform) = (UI("Container", prefab), UI("Dots", prefab));
        s.containerTransform.sizeDelta = new Vector2(750, 300);
        (s.bannerPrefab, s.pointPrefab) = (UI("Banner").gameObject, UI("Dot").gameObject);
        UI("Select", s.pointPrefab);
        UI("Unselect", s.pointPrefab);
        s.direction = vertical ? GridLayoutGroup.Axis.Vertical : GridLayoutGroup.Axis.Horizontal;
        (s.isLoop, s.moveSpeed, s.pageThrehold) = (loop, 0.5f, 20);
        // Only the instance is used; its container already holds the two banner objects, at
        // children 0 and 1.
        var live = UnityEngine.Object.Instantiate(prefab).GetComponent<BannerSlider>();
        (live.containerTransform.GetChild(0).name, live.containerTransform.GetChild(1).name) = ("A", "B");
        var lua = LuaLog();
        // One function serves both events; the self table's tag tells the log which event fired.
        live.onBannerShowed.Add((LuaFunction)lua[0], (LuaTable)lua[1]);
        live.onBannerHided.Add((LuaFunction)lua[0], (LuaTable)lua[2]);
        return live;
    }

    private static int SelectedDot(BannerSlider slider) => Enumerable.Range(0, slider.pointContainerTransform.childCount)
        .Single(i => slider.pointContainerTransform.GetChild(i).Find("Select").gameObject.activeSelf);

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BannerSliderPagesRecyclesAndAutoScrolls(bool vertical)
    {
        TestGame.Start();
        var slider = NewSlider(vertical, true);
        slider.InitData(4);
        // One page of movement is -750 in x horizontally or +300 in y vertically; the container
        // rests at n pages for item n, and a banner for item n sits at -n pages.
        var page = vertical ? new Vector3(0, 300) : new Vector3(-750, 0);
        var container = slider.containerTransform;
        // Four items make four dots but only two banners: A shows item 0 and B shows item 1, one
        // page along.
        Assert.Equal(("show A 0, show B 1", 4, 0, page * -1),
            (TakeLog(), slider.pointContainerTransform.childCount, SelectedDot(slider), container.Find("B").localPosition));

        slider.SetDisplayIndex(1);
        TestGame.Frames(1);
        // With moveSpeed 0.5 the first frame covers half the page.
        Assert.Equal(page * 0.5f, container.localPosition);
        TestGame.Frames(60);
        // Once on page 1, A leaves item 0 and is reused for item 2, two pages along.
        Assert.Equal((page, page * -2), (container.localPosition, container.Find("A").localPosition));
        Assert.Equal("hide A 0, show A 2", TakeLog());
        slider.SetDisplayIndex(3);
        TestGame.Frames(60);
        // Moving to item 3 reuses B for item 3 and A for the item after it, which with looping is
        // item 0; dot 3 lights.
        Assert.Equal("hide B 1, show B 3, hide A 2, show A 0 3", TakeLog() + " " + SelectedDot(slider));

        slider.StartAutoScroll(1);
        // 65 frames is just over one second at 60 frames per second, so one autoscroll step
        // passes, from item 3 to item 0.
        TestGame.Frames(65);
        slider.enabled = false;
        // While disabled, 200 frames (over three seconds) turn no page, so the dot stays at 0.
        TestGame.Frames(200);
        var paused = SelectedDot(slider);
        slider.enabled = true;
        TestGame.Frames(65);
        Assert.Equal((0, 1), (paused, SelectedDot(slider)));
        // Looping runs on past the last page (4, 5) instead of back to 0, 1.
        Assert.True(Vector3.Distance(page * 5, container.localPosition) < 50);
        slider.InitData(3); // new data replaces the dots
        TestGame.Frames(1);
        // After the data is replaced and a frame passes, dot 0 is selected.
        Assert.Equal((3, 0), (slider.pointContainerTransform.childCount, SelectedDot(slider)));

        var single = NewSlider(vertical, true);
        TakeLog();
        single.InitData(1); // no dots for one banner, and no page 1
        Assert.Equal((0, "show A 0"), (single.pointContainerTransform.childCount, TakeLog()));
    }

    [Fact]
    public void BannerSliderWrapsNegativePagesWhenLoopingAndClampsWithout()
    {
        TestGame.Start();
        var loop = NewSlider(false, true);
        loop.InitData(4);
        TakeLog();
        // Item -1 wraps to item 3: the container moves one page right, to x 750, and B is reused
        // for item 3.
        loop.SetDisplayIndex(-1);
        TestGame.Frames(60);
        Assert.Equal((new Vector3(750, 0), "hide B 1, show B 3", 3), (loop.containerTransform.localPosition, TakeLog(), SelectedDot(loop)));

        var clamped = NewSlider(false, false);
        clamped.InitData(3);
        TakeLog();
        var container = clamped.containerTransform;
        // A slow drag right from page 0 stays at page 0; fast flicks left stop at the last page.
        var id = TouchInput.Down(clamped.gameObject, Vector2.zero);
        // Each step moves 10 pixels right and lets a frame pass, yet the container never leaves
        // zero: it does not move before the first page.
        for (var x = 10; x <= 300; x += 10)
        {
            TouchInput.Move(id, new Vector2(x, 0));
            TestGame.Frames(1);
            Assert.Equal(Vector3.zero, container.localPosition);
        }
        TouchInput.Up(id);
        // Each round waits 60 frames, checks the dot, then flicks 100 pixels left with no frame
        // between down, move and up.
        for (var i = 0; i < 4; i++)
        {
            TestGame.Frames(60);
            // Expected dots: 0, 1, 2, then 2 again, as the fourth flick starts from the last page.
            Assert.Equal(Math.Min(i, 2), SelectedDot(clamped));
            id = TouchInput.Down(clamped.gameObject, Vector2.zero);
            TouchInput.Move(id, new Vector2(-100, 0));
            TouchInput.Up(id);
        }
        TestGame.Frames(60);
        // Page 2 rests at 2 × -750 = -1500; A is reused for item 2, and B is hidden with no item 3
        // to show.
        Assert.Equal((new Vector3(-1500, 0), 2, "hide A 0, show A 2, hide B 1"), (container.localPosition, SelectedDot(clamped), TakeLog()));
    }

    [Fact]
    public void LuaScrollRectPassesNormalizedPositionsToLua()
    {
        TestGame.Start();
        var scroll = new GameObject("Scroll").AddComponent<LuaScrollRect>();
        var lua = LuaLog();
        scroll.onValueChanged.Add((LuaFunction)lua[0], (LuaTable)lua[1]);
        // Each setter sends the full normalized position to Lua as two numbers, x then y; y is
        // still 0 at the first call.
        scroll.horizontalNormalizedPosition = 0.5f;
        scroll.verticalNormalizedPosition = 0.25f;
        Assert.Equal("show 0.5 0, show 0.5 0.25", TakeLog());
    }

    [Fact]
    public void LinearGraphImagePlacesLabelsAndBuildsAxesAndSegments()
    {
        TestGame.Start();
        // The label is a 40 by 20 prefab that the graph copies for each point's two texts.
        var label = UI("Label").gameObject.AddComponent<TextMeshProUGUI>();
        label.rectTransform.sizeDelta = new Vector2(40, 20);
        var graph = new GameObject("Graph").AddComponent<LinearGraphImage>();
        (graph.descTextPrefab, graph.rectTransform.sizeDelta, graph.lineWidth) = (label, new Vector2(400, 200), 2);
        // A frame passes before points are added, and another after, before labels and mesh are
        // read.
        TestGame.Frames(1);
        graph.AddPoint(0, 0, "Mon", "0");
        graph.AddPoint(0.5f, 1, "Tue", "9");
        TestGame.Frames(1);
        var labels = graph.GetComponentsInChildren<TextMeshProUGUI>();
        Assert.Equal("Mon 0 Tue 9", string.Join(" ", labels.Select(t => t.text)));
        // Tue at x 0.5 lands at the centre of the 400-wide graph; its name label is at -120, 20
        // below the bottom edge at -100, and its value label is at 120, 20 above the point on the
        // top edge.
        Assert.Equal((new Vector3(0, -120), new Vector3(0, 120)), (labels[2].transform.localPosition, labels[3].transform.localPosition));
        Assert.Equal(3 * 4, graph.mesh.currentVertCount); // two axes, one segment
        var v = new UIVertex();
        graph.mesh.PopulateUIVertex(ref v, 8); // first segment corner: (-200, -100) + (-1.5, 0.5) / sqrt 2
        // (-1.5, 0.5) / √2 ≈ (-1.06, 0.35), so the corner is (-201.06, -99.65), printed to one
        // decimal.
        Assert.Equal("(-201.1, -99.6, 0.0)", v.position.ToString());

        graph.Clear();
        TestGame.Frames(1);
        // Clear disables the labels rather than removing them.
        Assert.All(labels, t => Assert.False(t.enabled));
        Assert.Equal(2 * 4, graph.mesh.currentVertCount); // the axes alone
        graph.AddPoint(0.25f, 0.5f, "Thu", "5");
        TestGame.Frames(1);
        Assert.Equal(new[] { true, true, false, false }, labels.Select(t => t.enabled));
        // The new point reuses the first two labels and keeps all four children; the mesh holds
        // only the axes' 8 vertices, as one point makes no segment.
        Assert.Equal((4, "Thu", 8), (graph.transform.childCount, labels[0].text, graph.mesh.currentVertCount));
    }

    [Fact]
    public void TransformUtilSetsPositionsScalesAndFlips()
    {
        TestGame.Start();
        var t = UI("T", new GameObject("Parent"));
        t.parent.position = new Vector3(10, 0, 0);
        TransformUtil.SetPosition(t, 1, 2, 3);
        // SetPosition sets the world position: with the parent at x 10, world x 1 is local x -9.
        Assert.Equal(new Vector3(-9, 2, 3), t.localPosition);
        TransformUtil.SetLocalPositionX(t, 4);
        // SetLocalPositionX changes local x only, so world x is 10 + 4 = 14.
        Assert.Equal(new Vector3(14, 2, 3), t.position);

        var sprite = t.gameObject.AddComponent<SpriteRenderer>();
        var armature = new GameObject("Armature").AddComponent<UnityArmatureComponent>();
        // The same steps run on a sprite and on an armature; for both, a negative scale turns into
        // a flip flag while localScale keeps the size.
        foreach (var (target, flips) in new (Transform, Func<(bool, bool)>)[]
                 { (t, () => (sprite.flipX, sprite.flipY)), (armature.transform, () => (armature.armature.flipX, armature.armature.flipY)) })
        {
            void Is(string expected) => Assert.Equal(expected, $"{target.localScale} {flips()}");
            TransformUtil.SetScale(target, -2, 1, 1);
            Is("(2.0, 1.0, 1.0) (True, False)");
            TransformUtil.ReverseScaleX(target);
            TransformUtil.ReverseScaleY(target);
            Is("(2.0, 1.0, 1.0) (False, True)");
            TransformUtil.MulScaleXY(target, 3);
            Is("(6.0, 3.0, 1.0) (False, True)");
            TransformUtil.MulScale(target, -0.5f);
            // Signed x 6 × -0.5 = -3 sets flipX, and signed y -3 × -0.5 = 1.5 clears flipY; z has
            // no flag, so it keeps its sign at -0.5.
            Is("(3.0, 1.5, -0.5) (True, False)");
            // The untouched x is re-read from localScale, which holds only its size: its flip clears.
            TransformUtil.SetScaleY(target, -1);
            Is("(3.0, 1.0, -0.5) (False, True)");
        }
        // Without either renderer the signs stay in localScale.
        var bare = new GameObject("Bare").transform;
        TransformUtil.SetScale(bare, -2, 1, 1);
        TransformUtil.ReverseScaleY(bare);
        TransformUtil.MulScaleX(bare, 2);
        // (-2, 1, 1), then y reversed to -1, then x doubled to -4.
        Assert.Equal(new Vector3(-4, -1, 1), bare.localScale);
    }

    [Fact]
    public void ReorderPositionZByYPutsTheHighestChildFrontmost()
    {
        TestGame.Start();
        var root = new GameObject("Root").transform;
        foreach (var y in new[] { 1f, 5f, -3f, 2f })
        {
            UI("Y", root.gameObject).localPosition = new Vector3(y, y, 9);
        }
        // Four children over z 0 to 10 step by 10 / 4 = 2.5: y 5 gets 0, y 2 gets 2.5, y 1 gets 5
        // and y -3 gets 7.5, so z 10 itself is not used.
        TransformUtil.ReorderPositionZByY(root, 0, 10);
        // The highest y gets minZ; sibling order, x and y stay.
        Assert.Equal("(1.0, 1.0, 5.0)(5.0, 5.0, 0.0)(-3.0, -3.0, 7.5)(2.0, 2.0, 2.5)", string.Concat(root.Cast<Transform>().Select(c => c.localPosition)));
    }

    [Fact]
    public void TransformRegisterAndCameraUtil()
    {
        TestGame.Start();
        var register = new GameObject("Register").AddComponent<TransformRegister>();
        register.transformList = new List<Transform> { null, register.transform };
        Assert.Same(register.transform, register.Get(1));
        // Index 2 is past the end of the two-item list, while index 0 may hold null.
        Assert.Throws<ArgumentOutOfRangeException>(() => register.Get(2));
        var camera = new GameObject("Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(1, 2, -10);
        // The top right corner: 5 (half the height) up, 5 * 1080 / 1920 across.
        Assert.Equal("(3.8, 7.0, -10.0)", CameraUtil.ScreenToWorldPoint(1080, 1920, camera).ToString());
    }

    [Fact]
    public void FullScreenFixerMouseSwitchAndTestCoroutine()
    {
        TestGame.Start();
        var logs = new List<string>();
        Application.LogCallback onLog = (text, _, __) => logs.Add(text);
        // Screen and input settings are global, so they are saved here and restored in finally to
        // keep them from carrying into later tests.
        var (width, height, display) = (Screen.width, Screen.height, Screen.currentResolution);
        Application.logMessageReceived += onLog;
        try
        {
            new GameObject("Coroutines").AddComponent<TestCoroutine>();
            new GameObject("Fixer").AddComponent<FullScreenWinFixer>();
            new GameObject("NoMouse").AddComponent<DisableSimulateMouseAsTouch>();
            Screen.SetResolution(800, 600, false);
            TestGame.Frames(1);
            // Read after a frame, while still windowed.
            var windowed = Screen.width; // a window keeps its own size
            Screen.fullScreen = true;
            TestGame.Frames(2);
            // In full screen, after two frames, the size matches the display's resolution instead
            // of the 800 x 600 set before.
            Assert.Equal((800, display.width, display.height), (windowed, Screen.width, Screen.height));
            // Only the first eight characters of each Test log are compared; each coroutine logs
            // once in these frames.
            Assert.Equal(new[] { "TestA 1 ", "TestB 1 " }, logs.Where(l => l.StartsWith("Test")).Select(l => l.Substring(0, 8)));
            Assert.False(Input.simulateMouseWithTouches);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            Screen.SetResolution(width, height, false);
            (Screen.currentResolution, Input.simulateMouseWithTouches) = (display, true);
        }
    }
}
