/*
 * Checks scene helpers through Session scripts: grass growth and the removal of objects the camera
 * leaves behind, rings and the flying combo text, and a draggable object with its shadow. Named
 * lists the active scene objects that have a given name.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        static GameObject[] Named(string name) => Engine.SceneObjects().Where(g => g.name == name && g.activeInHierarchy).ToArray();

        [Fact]
        public void GrassGrowsAsTheCameraClimbsAndWhatFallsBehindLeavesTheScene()
        {
            var s = new Session(before: () => Play.SaveLevel(5));
            s.Do("frames 120");
            Assert.NotEmpty(Named("New Spine GameObject"));
            // Before play starts, some platforms already sit below -8.
            Assert.Contains(Named("Platform(Clone)"), p => p.transform.position.y < -8);
            s.Do("click Play", "frames 60");
            for (int i = 0; i < 8; i++) Play.TapWhen(s, open: true);
            s.Do("frames 10");

            // bottom is 8 below the camera. Grass may lag it by 0.5, and platforms and wires by 7,
            // before they must be gone.
            float bottom = Play.Where("Main Camera").y - 8;
            var grass = Named("New Spine GameObject").Select(g => g.transform.position.y).ToList();
            Assert.Contains(grass, y => y > 8);
            Assert.DoesNotContain(grass, y => y < bottom - 0.5f);
            Assert.DoesNotContain(Named("Platform(Clone)"), p => p.transform.position.y < bottom - 7);
            Assert.DoesNotContain(Named("Wire"), w => w.transform.position.y < bottom - 7);
        }

        [Fact]
        public void RingsPulseFromTheNextPlatformAndOnCombosAndTheComboTextFliesAndFades()
        {
            var s = new Session();
            s.Do("frames 120", "click Play", "frames 60");
            var next = Play.Find("SubPlatform").transform.parent.position;
            s.Do("frames 60");
            // The ring pulses unparented at the next platform's position.
            Assert.Contains(Named("Ring"), r => r.transform.parent == null && r.transform.position == next);

            s.Do("tap", "frames 20", "tap", "frames 25");
            var player = Play.Where("Player");
            // After the two quick taps, a combo ring sits on the player with a scale above 0.
            Assert.Contains(Named("Ring"), r => r.transform.parent == null && r.transform.position == player && r.transform.localScale.x > 0);
            var combo = Play.Find("ComboText(Clone)");
            var text = combo.GetComponent<TextMesh>();
            float x = combo.transform.position.x;
            s.Do("frames 60");
            // The combo text has moved sideways within 60 frames, fades by 100 and is gone by 140.
            Assert.NotEqual(x, combo.transform.position.x);
            s.Do("frames 40");
            Assert.True(text.color.a < 1);
            s.Do("frames 40");
            Assert.Null(Play.Find("ComboText(Clone)"));
        }

        [Fact]
        public void TheDraggableObjectFollowsAMouseDragAndSpritesCastShadows()
        {
            var s = new Session();
            s.Do("frames 10");
            // The draggable rests at (3, -6), and its shadow lies 0.1 left of it and 0.1 below.
            Assert.Equal(new Vector3(2.9f, -6.1f, 0), Play.Find("Draggable").transform.Find("Shadow").position);
            s.Do("mouse move 900 240", "mouse move 180 480");
            // Moving the mouse without a press leaves the draggable where it was.
            Assert.Equal(new Vector3(3, -6, 0), Play.Where("Draggable"));
            s.Do("mouse down 900 240", "mouse move 1000 240", "mouse move 1100 300", "mouse up", "mouse move 0 0");
            // The drag of 200 pixels in x and 60 in y maps at 9/1080 and 16/1920 world units per
            // pixel to (1.667, 0.5), giving about (4.667, -5.5). The move after release changes
            // nothing.
            Assert.True(Vector3.Distance(new Vector3(3 + 200 * 9 / 1080f, -6 + 60 * 16 / 1920f, 0), Play.Where("Draggable")) < 1e-4f);
        }
    }
}
