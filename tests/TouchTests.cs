/*
 * Drives simulated pointers through TouchInput and the frame loop to check the Lua-facing touch
 * code: every gesture wrapper, LuaTouchManager, TabHost, and BannerSlider dragging and dot
 * pressing. Listen adds a Lua listener to a LuaActionList, and that listener records each call's
 * first argument in a named global Lua table. Got reads that table back, so assertions see exactly
 * what was passed into Lua.
 */
using System;
using System.Linq;
using System.Reflection;
using Game;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.InputSources;
using UnityEngine;
using XLua;
using Xunit;

[Collection("Game")]
public class TouchTests
{
    /// <summary>A Lua listener that appends its arguments to the Lua table `name`.</summary>
    private static void Listen(LuaActionList list, string name, string body = "")
    {
        // The chunk returns the function and an empty table used as its self; the function is
        // called as (self, a, b), and body adds Lua after the insert.
        var r = TestGame.Lua($"{name} = {{}} return function(self, a, b) table.insert({name}, a) {body} end, {{}}");
        list.Add((LuaFunction)r[0], (LuaTable)r[1]);
    }

    private static object[] Got(string name) =>
        Convert.ToInt32(TestGame.Lua($"return #{name}")[0]) == 0 ? new object[0] : TestGame.Lua($"return table.unpack({name})");

    private static void Tap(GameObject target, Vector2 at, Vector2? to = null, int frames = 1)
    {
        // The pointer stays down for the given frames, then moves to `to` (or stays put) and
        // lifts, with no frame between move and up.
        var id = TouchInput.Down(target, at);
        TestGame.Frames(frames);
        TouchInput.Move(id, to ?? at);
        TouchInput.Up(id);
    }

    /// <summary>Held still, then a fast drag, then a pointer taken away: every wrapper's events happen.</summary>
    private static void Play(GameObject go)
    {
        // Seventy frames at 1/60 s hold the pointer about 1.17 s; the second tap moves 290 pixels
        // within one frame, and the last pointer is cancelled instead of lifted.
        Tap(go, new Vector2(10, 10), null, 70);
        Tap(go, new Vector2(10, 10), new Vector2(300, 10));
        TouchInput.Cancel(TouchInput.Down(go, Vector2.zero));
    }

    [Fact]
    public void GestureWrappersForwardWhileEnabledAndDisposeWhenDestroyed()
    {
        TestGame.Start();
        var wrappers = new[]
        {
            typeof(LuaTapGesture), typeof(LuaPressGesture), typeof(LuaReleaseGesture), typeof(LuaLongPressGesture),
            typeof(LuaFlickGesture), typeof(LuaMetaGesture), typeof(LuaTransformGesture),
            typeof(LuaScreenTransformGesture), typeof(LuaPinnedTransformGesture)
        };
        foreach (var type in wrappers)
        {
            var go = new GameObject(type.Name);
            // FlattenHierarchy also finds a public static Get declared on a base class; the
            // parameter types pick the GameObject overload.
            var get = type.GetMethod("Get", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy,
                null, new[] { typeof(GameObject) }, null);
            var wrapper = (MonoBehaviour)get.Invoke(null, new object[] { go });
            // A second Get returns the same wrapper, and the object ends with exactly one Gesture.
            Assert.Same(wrapper, get.Invoke(null, new object[] { go }));
            var gesture = Assert.Single(go.GetComponents<Gesture>());
            // Every public LuaActionList field is found by reflection, so a wrapper's new event
            // list is checked without changing the test.
            var lists = type.GetFields().Where(f => f.FieldType == typeof(LuaActionList))
                .Select(f => (LuaActionList)f.GetValue(wrapper)).ToList();
            for (var i = 0; i < lists.Count; i++)
            {
                Listen(lists[i], "got" + i);
            }
            Play(go);
            for (var i = 0; i < lists.Count; i++)
            {
                // Each list must have fired at least once during Play, and every first argument
                // must be the gesture itself.
                Assert.True(Got("got" + i).Length > 0, $"{type.Name} list {i}");
                Assert.All(Got("got" + i), a => Assert.Same(gesture, a));
            }

            wrapper.enabled = false;
            // The record tables are emptied before replaying, so only calls made while disabled
            // would show.
            TestGame.Lua(string.Join(" ", lists.Select((l, i) => $"got{i} = {{}}")));
            Play(go);
            Assert.All(lists.Select((l, i) => Got("got" + i)), Assert.Empty);

            UnityEngine.Object.Destroy(wrapper);
            // Destroying the wrapper empties its lists and removes the Gesture it added.
            Assert.All(lists, l => Assert.Equal(0, l.GetCount()));
            Assert.Empty(go.GetComponents<Gesture>());
        }
    }

    [Fact]
    public void LuaTouchManagerForwardsEveryPointer()
    {
        TestGame.Start();
        var manager = LuaTouchManager.Instance;
        Listen(manager.pointersPressed, "pressed");
        Listen(manager.pointersUpdated, "updated");
        Listen(manager.pointersReleased, "released");
        Tap(new GameObject("any"), new Vector2(5, 5), new Vector2(6, 5));
        // One pointer down, moved and up gives one call per list; the pressed call passes the
        // TouchManager instance.
        Assert.Equal(new object[] { TouchManager.Instance }, Got("pressed"));
        Assert.Single(Got("updated"));
        Assert.Single(Got("released"));
    }

    [Fact]
    public void PressingATabChangesItUnlessRefusedOrCurrent()
    {
        TestGame.Start();
        var hostGO = new GameObject("Tabs");
        hostGO.SetActive(false);
        var host = hostGO.AddComponent<TabHost>();
        host.moveTab = new GameObject("Marker").transform;
        host.tabs = Enumerable.Range(0, 3).Select(i =>
        {
            // Added under the inactive host, so TabHost's Awake runs before the tab's own.
            var tabGO = new GameObject("Tab" + i);
            tabGO.transform.SetParent(hostGO.transform);
            var tab = tabGO.AddComponent<Tab>();
            tab.transform.localPosition = new Vector3(100 * i, 0, 0);
            tab.select = new GameObject("Select");
            tab.unSelect = new GameObject("Unselect");
            return tab;
        }).ToArray();
        hostGO.SetActive(true);
        Listen(host.onTabChanged, "changed");
        // The pre-change listener records each asked index and returns the global allow, which
        // decides whether the change goes ahead.
        var r = TestGame.Lua("asked = {} allow = true return function(self, i) table.insert(asked, i) return allow end, {}");
        host.onPreTabChanged.Add((LuaFunction)r[0], (LuaTable)r[1]);

        Tap(host.tabs[2].gameObject, Vector2.zero);
        // Lua numbers come back as doubles, hence 2.0 for index 2.
        Assert.Equal(new object[] { 2.0 }, Got("asked"));
        Assert.Equal(new object[] { 2.0 }, Got("changed"));
        Assert.True(host.tabs[2].isSelect && host.tabs[2].select.activeSelf && !host.tabs[0].isSelect);
        // The marker moves to the chosen tab's x: 100 × 2 = 200.
        Assert.Equal(200, host.moveTab.localPosition.x);

        // Tapping the current tab asks nothing, as the asked list later holds only 2 and 1.
        Tap(host.tabs[2].gameObject, Vector2.zero);
        TestGame.Lua("allow = false");
        // With allow false the change to tab 1 is asked about but refused: onTabChanged does not
        // fire and the index stays 2.
        Tap(host.tabs[1].gameObject, Vector2.zero);
        Assert.Equal(new object[] { 2.0, 1.0 }, Got("asked"));
        Assert.Single(Got("changed"));
        Assert.Equal(2, host.currentIndex);
        // Destroying the host lets go of its Lua listeners.
        UnityEngine.Object.Destroy(hostGO);
        // One frame lets the destroy take effect before the lists are checked.
        TestGame.Frames(1);
        Assert.Equal(0, host.onPreTabChanged.GetCount() + host.onTabChanged.GetCount());
    }

    private static BannerSlider Slider(bool loop)
    {
        var go = new GameObject("Banner", typeof(RectTransform));
        // The object is inactive while fields are set, so its components find them filled in when
        // it turns active.
        go.SetActive(false);
        var slider = go.AddComponent<BannerSlider>();
        slider.bannerPrefab = Host.NewPrefab("Page");
        slider.bannerPrefab.AddComponent<RectTransform>();
        slider.pointPrefab = Host.NewPrefab("Dot");
        slider.pointPrefab.AddComponent<RectTransform>();
        new GameObject("Select").transform.SetParent(slider.pointPrefab.transform);
        new GameObject("Unselect").transform.SetParent(slider.pointPrefab.transform);
        slider.containerTransform = new GameObject("Pages", typeof(RectTransform)).GetComponent<RectTransform>();
        slider.containerTransform.SetParent(go.transform);
        // Each page is 750 wide, so page n rests at x = -750 n.
        slider.containerTransform.sizeDelta = new Vector2(750, 300);
        slider.pointContainerTransform = new GameObject("Dots", typeof(RectTransform)).GetComponent<RectTransform>();
        slider.moveSpeed = 1;
        slider.pageThrehold = 50;
        slider.isLoop = loop;
        go.SetActive(true);
        slider.InitData(4);
        return slider;
    }

    /// <summary>Drags the finger in steps, one frame each; returns the pointer still down.</summary>
    private static int Drag(BannerSlider slider, float by, int steps)
    {
        // The pointer starts on the first page object at (500, 100) and moves by / steps pixels
        // each frame, ending `by` pixels from the start.
        var id = TouchInput.Down(slider.containerTransform.GetChild(0).gameObject, new Vector2(500, 100));
        for (var i = 1; i <= steps; i++)
        {
            TouchInput.Move(id, new Vector2(500 + by * i / steps, 100));
            TestGame.Frames(1);
        }
        return id;
    }

    [Fact]
    public void DraggedBannerFollowsTheFingerAndSnapsOrTurnsOnePage()
    {
        TestGame.Start();
        var slider = Slider(false);
        var id = Drag(slider, -500, 25);
        // While held, the container follows the finger exactly, to -500.
        Assert.Equal(-500, slider.containerTransform.localPosition.x, 1);
        TouchInput.Up(id);
        TestGame.Frames(1);
        // After release and one frame it rests on page 1, x -750.
        Assert.Equal(-750, slider.containerTransform.localPosition.x, 1);

        // A 100-pixel drag in one frame turns one more page, to page 2 at -1500.
        TouchInput.Up(Drag(slider, -100, 1));
        TestGame.Frames(1);
        Assert.Equal(-1500, slider.containerTransform.localPosition.x, 1);

        TouchInput.Up(Drag(slider, 3000, 60));
        TestGame.Frames(1);
        // A long drag right from page 2 stops at page 0, since without looping there is no page
        // before it.
        Assert.Equal(0, slider.containerTransform.localPosition.x, 1);
        TouchInput.Up(Drag(slider, -6000, 120));
        TestGame.Frames(1);
        // A long drag left stops at page 3, the last of four, and a further drag left keeps it
        // there.
        Assert.Equal(-2250, slider.containerTransform.localPosition.x, 1);
        TouchInput.Up(Drag(slider, -100, 1));
        TestGame.Frames(1);
        Assert.Equal(-2250, slider.containerTransform.localPosition.x, 1);

        var loop = Slider(true);
        TouchInput.Up(Drag(loop, 100, 1));
        TestGame.Frames(1);
        // With looping, dragging right from page 0 moves to x +750, the page before 0, instead of
        // stopping.
        Assert.Equal(750, loop.containerTransform.localPosition.x, 1);
    }

    [Fact]
    public void PressingADotShowsItsPage()
    {
        TestGame.Start();
        var slider = Slider(false);
        var dot = slider.pointContainerTransform.GetChild(2);
        Tap(dot.gameObject, Vector2.zero);
        TestGame.Frames(1);
        // The third dot selects page 2, so after a frame the container rests at 2 × -750 = -1500
        // and only that dot shows its Select child.
        Assert.Equal(-1500, slider.containerTransform.localPosition.x, 1);
        Assert.True(dot.Find("Select").gameObject.activeSelf);
        Assert.False(slider.pointContainerTransform.GetChild(0).Find("Select").gameObject.activeSelf);
    }
}
