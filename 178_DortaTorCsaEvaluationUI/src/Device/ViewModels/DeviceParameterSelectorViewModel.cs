/*
 * Holds the choices for a device parameter selector. The list always starts with a "-none-" entry,
 * and it also holds the page names of the chosen parameter when that parameter is paged.
 * SetParameters fills the list. SetParameter then looks the chosen id up in that same list, so it
 * can only find parameters passed to an earlier SetParameters call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DortaTor.Csa.Evaluation.Devices.Parameters;
using Telerik.Windows.Diagrams.Core;

namespace DortaTor.Csa.Evaluation.UI.Device.ViewModels
{
      public class DeviceParameterSelectorViewModel : ViewModelBase
      {
          #region Private Static Members
          
          /// <summary>
          /// Its null value means that choosing it never counts as a paged parameter.
          /// </summary>
          private static readonly DeviceParameterKeyValuePair NoParameter = new DeviceParameterKeyValuePair("-none-", null);

          #endregion
          #region Private Members
          
          private readonly System.Collections.ObjectModel.ObservableCollection<DeviceParameterKeyValuePair> parameters = new System.Collections.ObjectModel.ObservableCollection<DeviceParameterKeyValuePair>();
          private readonly System.Collections.ObjectModel.ObservableCollection<string> pages = new System.Collections.ObjectModel.ObservableCollection<string>();
          
          #endregion
          #region Constructor

          public DeviceParameterSelectorViewModel()
          {
              Parameters = new ReadOnlyObservableCollection<DeviceParameterKeyValuePair>(parameters);
              Pages = new ReadOnlyObservableCollection<string>(pages);
          }

          #endregion
          #region Public Properties
          
          public ReadOnlyObservableCollection<DeviceParameterKeyValuePair> Parameters { get; }
          public ReadOnlyObservableCollection<string> Pages { get; }
          public bool IsParameterPaged => Pages.Any();
          public string PageGroupName { get; private set; }

          #endregion
          #region Methods

          internal void SetParameters(IEnumerable<DeviceParameterKeyValuePair> choices)
          {
              choices = choices ?? Enumerable.Empty<DeviceParameterKeyValuePair>();
              // Skip(1) leaves out the leading -none- entry. An identical list is therefore left
              // alone and raises no collection changes; for example, choices [A,B] against
              // [-none-,A,B] return early.
              if (parameters.Count > 0 && parameters.Skip(1).SequenceEqual(choices)) return;
              parameters.Clear();
              parameters.Add(NoParameter);
              parameters.AddRange(choices);
          }

          internal void SetParameter(string parameterId)
          {
              pages.Clear();
              // Keys are matched ignoring case. An unknown id, the -none- entry or a parameter
              // that is not paged all give null, which clears the pages and the group name.
              var parameter = parameters.FirstOrDefault(p => string.Equals(p.Key, parameterId, StringComparison.OrdinalIgnoreCase))?.Value as IPagedDeviceParameter;
              if (parameter == null)
              {
                  PageGroupName = string.Empty;
              }
              else
              {
                  PageGroupName = parameter.PageGroupInfo.PageGroupName;
                  pages.AddRange(parameter.PageGroupInfo.PageGroupPageNames);
              }
              OnPropertyChanged(nameof(PageGroupName));
              // IsParameterPaged is computed from Pages, so it needs its own notification.
              OnPropertyChanged(nameof(IsParameterPaged));
          }

          #endregion
      }
}
