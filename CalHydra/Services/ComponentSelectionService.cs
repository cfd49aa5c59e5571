using System.Collections.Generic;
using Talrovel.Core.Calculation.Contracts;

namespace CalHydra.Services
{
    /// <summary>
    /// Shows the components that the calculation refers to in the view model's CAD view.
    /// </summary>
    public class ComponentSelectionService : IComponentSelectionService
    {
        private readonly MainViewModel _viewModel;

        public ComponentSelectionService(MainViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public void FocusHandles(IEnumerable<string> handles)
        {
            _viewModel.FocusHandles(handles);
        }
    }
}
