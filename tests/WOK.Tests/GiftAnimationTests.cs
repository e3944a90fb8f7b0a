using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WOK.Controllers;
using WOK.Example;
using Xunit;

namespace WOK.Tests
{
    /// <summary>The scene's gift animations, each kind skipped or stopped through the controller.</summary>
    public class GiftAnimationTests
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
    }
}
