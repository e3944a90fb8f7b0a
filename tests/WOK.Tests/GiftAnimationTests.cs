using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using WOK.Animation;
using WOK.Controllers;
using WOK.Example;
using Xunit;

namespace WOK.Tests
{
    /// <summary>The scene's gift animations, each kind skipped or stopped through the controller.</summary>
    public class GiftAnimationTests : IDisposable
    {
        public static readonly TheoryData<string> Kinds = new TheoryData<string>(
            "balloon balls birthday champagne christmas fireworks flower halloween heart pawprint stars teddybear thanksgiving".Split(' '));

        readonly GiftAnimationsController controller;
        readonly List<bool> reports = new List<bool>();

        public GiftAnimationTests()
        {
            StartHost.Start();
            controller = (GiftAnimationsController)Scene.Find("GiftAnimationsController");
            // The animation test view's own, started with the scene.
            controller.DestroyAnimation();
        }

        // The next test's scene load destroys objects without stopping what still plays on them.
        public void Dispose() => controller.DestroyAnimation();

        [Theory, MemberData(nameof(Kinds))]
        public void ASkipStopsTheKindAndIsReportedOnce(string kind)
        {
            controller.ShowAnimation(kind, false, reports.Add);
            FrameLoop.Run(4f);
            controller.SkipGiftAnimation();
            FrameLoop.Run(30f);
            Assert.Equal(new[] { true }, reports);
            Assert.Equal(0, DOTween.TotalPlayingTweens());
        }

        [Fact]
        public void StopAndDestroyLeaveNoTweenRunning()
        {
            controller.ShowAnimation("christmas", false, reports.Add);
            FrameLoop.Run(8f);
            Assert.True(DOTween.TotalPlayingTweens() > 0);

            controller.StopGiftAnimation();
            FrameLoop.Frame();
            Assert.Equal(0, DOTween.TotalPlayingTweens());

            controller.ShowAnimation("christmas", false, reports.Add);
            FrameLoop.Run(8f);
            controller.DestroyAnimation();
            FrameLoop.Run(10f);
            Assert.Equal(0, DOTween.TotalPlayingTweens());
            Assert.Empty(reports);
        }

        [Theory, MemberData(nameof(Kinds))]
        public void ALateStopLeavesNothingRunning(string kind)
        {
            controller.ShowAnimation(kind, false, reports.Add);
            FrameLoop.Run(30f);
            controller.StopGiftAnimation();
            FrameLoop.Run(3f);
            var pose = Pose(Animation());
            FrameLoop.Run(1f);
            Assert.Equal(0, DOTween.TotalPlayingTweens());
            Assert.Equal(pose, Pose(Animation()));
        }

        /// <summary>StartAnimation again on the same instance, once the kind's loops and orbits run:
        /// the part is back as it began and nothing moves before the new timeline does.</summary>
        [Theory]
        [InlineData("balloon", 30f, "balloonObject")]
        [InlineData("birthday", 30f, "giftObject")]
        [InlineData("christmas", 30f, "christmasObject")]
        [InlineData("fireworks", 15f, "fireworksTxtObject")]
        [InlineData("flower", 20f, "flowerObject")]
        [InlineData("pawprint", 30f, "pawObject")]
        [InlineData("stars", 30f, "starObject")]
        [InlineData("thanksgiving", 12f, "thanksGivingTxtObject")]
        public void AReplayStartsFromTheStart(string kind, float seconds, string part)
        {
            controller.ShowAnimation(kind, false, reports.Add);
            FrameLoop.Frame();
            var partObject = (GameObject)Animation().GetType().GetField(part).GetValue(Animation());
            var start = Pose(partObject.transform);
            FrameLoop.Run(seconds);
            Animation().StartAnimation(null);
            Assert.Equal(start, Pose(partObject.transform));
            var pose = Pose(Animation());
            FrameLoop.Run(0.15f);
            Assert.Equal(pose, Pose(Animation()));
        }

        [Fact]
        public void TheEaseShapesTheBoxDropAlone()
        {
            controller.ShowAnimation("pawprint", false, reports.Add);
            FrameLoop.Frame();
            // An inspector ease, set on the clone: the stand-in's Instantiate copies no DOTween-typed field.
            var paw = (PawPrintAnimation)Animation();
            paw.easyTypeAnim = Ease.InOutSine;
            paw.yPlatfom = -2f;
            paw.StartAnimation(null);
            // Half of the 1 s drop, which starts 0.8 s in: InOutSine is then halfway.
            FrameLoop.Run(1.3f);
            Assert.InRange(paw.giftBox.transform.localPosition.y, -1.1f, -0.9f);
        }

        /// <summary>The playing clone, once a frame has passed (the one destroyed before goes at the frame's end).</summary>
        GiftAnimations Animation() => controller.GiftAnimationsModel.GetComponentInChildren<GiftAnimations>();

        static List<(Vector3, Vector3, Quaternion, bool)> Pose(Component root) =>
            root.GetComponentsInChildren<Transform>(true).Select(t => (t.localPosition, t.localScale, t.localRotation, t.gameObject.activeSelf)).ToList();
    }
}
