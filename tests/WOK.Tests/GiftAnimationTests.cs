using System;
using DG.Tweening;
using UnityEngine;
using WOK.Animation;
using WOK.Controllers;
using WOK.Example;
using WOK.Models;
using Xunit;

namespace WOK.Tests
{
    public class GiftAnimationTests : IDisposable
    {
        readonly GiftAnimationsController controller;
        bool? skipped;

        public GiftAnimationTests()
        {
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var model = new GameObject("GiftAnimationsModel").AddComponent<GiftAnimationsModel>();
            model.AnimationPrefabs.Add(SceneBuilder.Prefab(typeof(ChristmasAnimation), "christmas", prefabs.transform, "Background_Mesh"));
            model.renderTexture = new RenderTexture(64, 64, 24);
            controller = new GameObject("GiftAnimationsController").AddComponent<GiftAnimationsController>();
            controller.GiftAnimationsModel = model;
        }

        public void Dispose() => controller.DestroyAnimation();

        [Fact]
        public void PlayedAnimationCompletesUnskipped()
        {
            controller.ShowAnimation("christmas", true, s => skipped = s);
            Assert.True(FrameLoop.RunUntil(() => skipped != null, 20f));
            Assert.False(skipped);
        }

        [Fact]
        public void SkippedAnimationCompletesSkipped()
        {
            controller.ShowAnimation("christmas", true, s => skipped = s);
            FrameLoop.Run(1f);
            controller.SkipGiftAnimation();
            Assert.True(skipped);
        }

        [Fact]
        public void StopAndDestroyLeaveNoTweenRunning()
        {
            int before = DOTween.TotalPlayingTweens();
            controller.ShowAnimation("christmas", false, s => skipped = s);
            FrameLoop.Run(8f);
            Assert.True(DOTween.TotalPlayingTweens() > before);

            controller.StopGiftAnimation();
            FrameLoop.Frame();
            Assert.Equal(before, DOTween.TotalPlayingTweens());

            controller.ShowAnimation("christmas", false, s => skipped = s);
            FrameLoop.Run(8f);
            controller.DestroyAnimation();
            FrameLoop.Run(10f);
            Assert.Equal(before, DOTween.TotalPlayingTweens());
            Assert.Null(skipped);
        }
    }
}
