using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI.Extensions;
using WOK.Example;
using WOK.UI;
using Xunit;
using State = WOK.UI.UIInputField.State;

namespace WOK.Tests
{
    public class UIComponentTests
    {
        readonly UIInputField field;
        readonly TMP_InputField tmp;

        public UIComponentTests()
        {
            field = new GameObject("Field").AddComponent<UIInputField>();
            SceneBuilder.Fill(field);
            tmp = field.GetComponentInChildren<TMP_InputField>(true);
            field.Init("", State.Normal);
        }

        [Fact]
        public void TypingRaisesTheTextForHandlersToValidate()
        {
            field.OnSetInputFieldText += text => field.SetState(text.Length > 2 ? State.Validated : State.Error);
            tmp.text = "An";
            Assert.False(field.IsValidated);
            tmp.text = "Ann";
            Assert.True(field.IsValidated);
        }

        [Fact]
        public void SetTextRaisesOnlyWhenAskedAndItsStateStands()
        {
            int raised = 0;
            field.OnSetInputFieldText += text => { raised++; field.SetState(State.Error); };
            field.Init("Bob", State.Validated);
            field.SetText("Ann", State.Validated, false);
            Assert.Equal(0, raised);
            field.SetText("Eve", State.Validated);
            Assert.Equal(1, raised);
            Assert.True(field.IsValidated);
            field.OnValueChanged();
            Assert.False(field.IsValidated);
        }

        [Fact]
        public void DisabledIsReadOnlyAndResetEmptiesIt()
        {
            State? reported = null;
            field.OnUpdateState += state => reported = state;
            field.Init("Bob", State.Disabled);
            Assert.False(tmp.IsInteractable());
            Assert.Equal(State.Disabled, reported);
            field.Reset();
            Assert.True(field.IsEmptied);
            Assert.True(tmp.IsInteractable());
            Assert.Equal(State.Normal, reported);
        }

        class RecordingView : UIView
        {
            public static List<string> Log = new List<string>();
            public static RecordingView Source, Target;

            void Record(string what) => Log.Add($"{name} {what} {(Source.IsVisible ? 1 : 0)}{(Target.IsVisible ? 1 : 0)}");
            public override void ViewWillAppear(UIView sourceView = null) => Record("will appear from " + sourceView.name);
            public override void ViewAppeared() => Record("appeared");
            public override void ViewWillDissappear() => Record("will disappear");
            public override void ViewDisappeared() => Record("disappeared");
        }

        [Fact]
        public void SegueFramesTheSwapWithWillAndDidCalls()
        {
            RecordingView.Source = new GameObject("A").AddComponent<RecordingView>();
            RecordingView.Target = new GameObject("B").AddComponent<RecordingView>();
            RecordingView.Source.SetVisible(true);
            var segue = SceneBuilder.Child("segueToB", RecordingView.Source.transform).AddComponent<UISegue>();
            segue.targetView = RecordingView.Target;
            RecordingView.Log.Clear();

            segue.Perform();

            Assert.Equal(new[] { "A will disappear 10", "B will appear from A 10", "A disappeared 01", "B appeared 01" }, RecordingView.Log);
        }

        class IdCell : UIListCell
        {
            public event Action<string> OnTapped;
            string id;
            public override void Populate(object item) => id = (string)item;
            public void Tapped() => OnTapped?.Invoke(id);
        }

        [Fact]
        public void ListCellsRaiseTheirIdsAndRepopulatingDropsOldHandlers()
        {
            var list = new GameObject("List").AddComponent<UIList>();
            var prototype = SceneBuilder.Child("Cell", list.transform);
            prototype.AddComponent<IdCell>();
            typeof(UIList).GetField("cellPrototype", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(list, prototype);
            var tapped = new List<string>();

            list.Populate(new ArrayList { "a", "b" });
            var first = list.Cells.ConvertAll(cell => cell.GetComponent<IdCell>());
            first.ForEach(cell => cell.OnTapped += tapped.Add);
            first.ForEach(cell => cell.Tapped());
            list.Populate(new ArrayList { "c" });
            list.Cells[0].GetComponent<IdCell>().OnTapped += tapped.Add;
            list.Cells[0].GetComponent<IdCell>().Tapped();
            FrameLoop.Frame();

            Assert.Equal(new[] { "a", "b", "c" }, tapped);
            Assert.Single(list.Cells);
            Assert.True(first[0] == null);
        }

        [Fact]
        public void SliderAsksForTheNextPageOnceAtTheLastLoadedBrick()
        {
            var scroller = new GameObject("Wall").AddComponent<Scroller>();
            var slider = new GameObject("Slider").AddComponent<UIBrickSlider>();
            int pages = 0;
            slider.OnPageCompleted += () => pages++;
            slider.Init(scroller, null);

            slider.UpdateSlider(3, 7, true);
            FrameLoop.Frame();
            scroller.JumpTo(2);
            FrameLoop.Frame();
            FrameLoop.Frame();
            Assert.Equal(1, pages);

            slider.UpdateSlider(7, 7, false);
            scroller.JumpTo(6);
            FrameLoop.Frame();
            Assert.Equal(1, pages);
        }
    }
}
