using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WOK.Controllers;
using WOK.Data;
using WOK.Example;
using WOK.Models;
using WOK.UI;
using Xunit;

namespace WOK.Tests
{
    public class UIViewTests
    {
        readonly GameObject scene = new GameObject("scene");

        public UIViewTests()
        {
            TestHost.Start();
        }

        /// <summary>A component built as a scene would: fields set before its lifecycle starts.</summary>
        T Make<T>(System.Func<System.Type, Object> shared = null) where T : Component
        {
            var go = SceneBuilder.Child(typeof(T).Name, scene.transform);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            SceneBuilder.Fill(component, shared);
            go.SetActive(true);
            return component;
        }

        [Fact]
        public void GridCellTapRaisesItsBrickAndAFlaggedBrickFliesIn()
        {
            var grid = Make<UIGrid>();
            var tapped = new List<string>();
            grid.OnCellClicked((index, id, code) => tapped.Add($"{index} {id} {code}"));
            grid.OnCellAnimationCompleted((index, id) => tapped.Add($"landed {index} {id}"));
            var bricks = new List<BrickData> { new BrickData { Id = "a", Code = "100" }, new BrickData { Id = "b", Code = "101", BrickAnimation = true } };

            grid.UpdateContents(bricks);
            grid.Cells[1].transform.Find("button").GetComponent<Button>().Press();
            TestHost.Wait(() => tapped.Count == 2);
            grid.UpdateContents(bricks);
            FrameLoop.Run(1.5f);

            Assert.Equal(new[] { "1 b 101", "landed 1 b" }, tapped);
        }

        [Fact]
        public void PingCellButtonRaisesTheIdsOfItsPing()
        {
            var list = Make<UIList>();
            var prototype = list.transform.Find("cellPrototype");
            var cell = prototype.gameObject.AddComponent<UIPingCell>();
            SceneBuilder.Fill(cell);
            var button = SceneBuilder.Child("viewButton", prototype).AddComponent<Button>();
            button.onClick.AddPersistentListener(cell, nameof(UIPingCell.ViewButtonTapped));
            string viewed = null;

            list.Populate(new ArrayList { new Brick { Id = "p1", Code = "200", LabelId = "l1", OrganizationId = "o1" } });
            list.Cells[0].GetComponent<UIPingCell>().OnViewPing += (id, code, label, organization) => viewed = $"{id} {code} {label} {organization}";
            list.Cells[0].transform.Find("viewButton").GetComponent<Button>().Press();

            Assert.Equal("p1 200 l1 o1", viewed);
        }

        [Fact]
        public void DetailsCellLikeReachesTheControllerAndShowsTheNewCount()
        {
            TestHost.SignIn();
            var api = scene.AddComponent<APIModel>();
            var model = scene.AddComponent<BricksModel>();
            (model.APIModel, model.BrickDispatcher, model.BrickDetailsDispatcher) = (api, scene.AddComponent<BrickDispatcher>(), scene.AddComponent<BrickDetailsDispatcher>());
            var controller = scene.AddComponent<BricksController>();
            controller.BricksModel = model;
            ThumbnailsController.Instance = scene.AddComponent<ThumbnailsController>();
            ThumbnailsController.Instance.ThumbnailsCacheModel = scene.AddComponent<ThumbnailsModel>();
            Make<LoadingView>();
            List<BrickData> wall = null;
            model.OnLoadedWallBricks += (data, type, search, reset, total, hide) => wall = data;
            controller.GetWallBricks(true, null, null);
            TestHost.Wait(() => wall != null);
            BrickData brick = wall[0];
            bool selected = false;
            controller.InitSelectBrick(brick.Id, brick.Code, "wall", () => selected = true, null);
            TestHost.Wait(() => selected);

            var prefab = SceneBuilder.Prefab(typeof(UIBrickDetailsCell), "Untagged", scene.transform);
            var view = Make<PingDetailsView>(type => type == typeof(BricksController) ? controller : type == typeof(BricksModel) ? model : null);
            var grid = view.GetComponentInChildren<UIBrickDetailsGrid>();
            typeof(FancyGridView<BrickData, BrickDetailsContext>).GetField("cellPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(grid, prefab);
            view.ViewWillAppear();
            var cell = grid.GetComponentInChildren<UIBrickDetailsCell>().transform;
            cell.Find("likeEmojiButton").GetComponent<Button>().Press();

            var likes = cell.Find("likeCountText").GetComponent<TMPro.TMP_Text>();
            TestHost.Wait(() => likes.text == (brick.TotalLikes + 1).ToString());
        }
    }
}
