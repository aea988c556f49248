// Stand-in for the maker's MwFramework: the recipe service and the host's parameter manager.
using System.Collections.Generic;
using MwFramework.Controls.UIControl.ViewModel;
using ZallavoFramework.Core.Interfaces;

namespace MwFramework.ManagerService
{
    public class RecipeItem
    {
        public string PPID { get; set; }
    }

    public class RecipeService
    {
        public string CurRecipePath { get; set; }
        public List<RecipeItem> RecipeList { get; } = new List<RecipeItem>();
    }

    /// <summary>
    /// The host's parameter manager, handing its recipe service as IMessage.
    /// </summary>
    public class ParameterManager : IParameterManager, IParamList
    {
        public ParameterManager(RecipeService recipeService)
        {
            IMessage = recipeService;
        }

        public object IMessage { get; }
    }
}

namespace MwFramework.Controls.UIControl.ViewModel
{
    public interface IParamList
    {
        object IMessage { get; }
    }
}
