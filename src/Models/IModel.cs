using System;

namespace WOK.Models
{
    /// <summary>
    /// A model of the scene; the bootstrap calls Init on each before the game starts.
    /// </summary>
    public interface IModel
    {
        void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed);
    }
}
