/*
 * Backs a dialog for choosing how a parameter is displayed. The current mode is its single form
 * field, and DisplayModes lists every ParameterDisplayMode value paired with its translated name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DentalDB.DentalObjects.Model.Treatment.Parameters;

namespace WorkParamConfigToolWPF.ViewModel;

public class ParameterDisplayOptionsViewModel : EditorDialogViewModel
{
    public ParameterDisplayOptionsViewModel(ParameterDisplayMode displayMode)
        :base(string.Empty)
    {
        Property("DisplayMode", displayMode, null);
        // Each item is an anonymous object with x and DisplayName properties, so bindings must use
        // those names. The list is built once, in enum order.
        DisplayModes = Enum.GetValues(typeof(ParameterDisplayMode)).Cast<ParameterDisplayMode>()
            .Select(x => new
                                   {
                                       x,
                                       DisplayName = DentalConfig.ConfigBase.Translation[$"WorkParamConfigToolWPF.ParameterDisplayMode.{x}"]
                                   }).Cast<object>().ToList();
    }

    public ICollection<object> DisplayModes { get; private set; }
}
