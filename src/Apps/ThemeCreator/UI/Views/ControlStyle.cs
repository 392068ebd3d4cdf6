/*
 * Presents one theme style group (ThemeControlStyle) and the styles it holds as bindable view
 * models for a tree of groups and styles. ControlStyle wraps the group and keeps an
 * AssociatedStyles list mirroring the group's style IDs. AssociatedStyle wraps one ThemeStyle and
 * points back to its group through Parent. Every add or remove changes the model through refStyle
 * first, then the list, and publishes RefreshStyleEvent so other views can update. Default-style
 * state lives only in the group's DefaultStyleID, so entries must be refreshed whenever it may
 * have changed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

using Zenvatix.Apps.ThemeCreator.ViewModels;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.UI.Views
{ 
    /// <summary>
    /// View model for one style group; callers assign refStyle after construction, since the
    /// constructor only stores the control and builds the commands.
    /// </summary>
    public class ControlStyle : ViewModelBase
    {
        public Control parent;
        public ControlStyle(Control refParent)
        {
            parent = refParent;

            // The commands' can-execute checks are re-queried through RefreshMenuItems, which
            // raises CanExecuteChanged on both.
            PasteCommand = new DelegateCommand(
                PasteExecute,
                PasteCanExecute);
            RemoveAllCommand = new DelegateCommand(
                RemoveAllExecute,
                RemoveAllCanExecute);

        }

        /// <summary>
        /// Name, EntityName and IsInconsistent fall back when this is null, but removal, paste and
        /// remove-all use it directly, so it must be set before those run.
        /// </summary>
        public ThemeControlStyle refStyle;

        public bool IsExpanded
        {
            get; set;
        }

        public bool IsSelected
        {
            get; set;
        }

        /// <summary>
        /// Inverts the model's IsConsistent flag; with no group it reports false.
        /// </summary>
        public bool IsInconsistent
        {
            get
            {
                if (refStyle != null)
                {
                    return !refStyle.IsConsistent;
                }
                return false;
            }
        }

        public string Name
        {
            get
            {
                if (refStyle != null)
                {
                    return refStyle.TitleAttribute;
                }
                else
                {
                    return "Invalid Style Group";
                }
            }
        }

        public string EntityName
        {
            get
            {
                if (refStyle != null)
                {
                    return refStyle.StyleEntity;
                }
                else
                {
                    return "---";
                }
            }
        }

        private ObservableCollection<AssociatedStyle> _associatedStyles;

        /// <summary>
        /// Created on first read, so callers never see null; it stays empty until paste or outside
        /// code fills it.
        /// </summary>
        public ObservableCollection<AssociatedStyle> AssociatedStyles
        {
            get
            {
                if (_associatedStyles == null)
                {
                    _associatedStyles = new ObservableCollection<AssociatedStyle>();
                }
                return _associatedStyles;
            }
        }

        /// <summary>
        /// Lets code outside the class raise PropertyChanged, for example so Name, EntityName or
        /// IsInconsistent rebind after refStyle changes.
        /// </summary>
        public void CallPropertyChanged(string prop)
        {
            RaisePropertyChanged(prop);
        }

        /// <summary>
        /// Removes the ID from the model, drops the matching entry from the list, re-evaluates the
        /// default flag on the entries left, and publishes the removed entry's ThemeStyle.
        /// </summary>
        public void RemoveStyleByID(uint styleID)
        {
            refStyle.RemoveStyleByID(styleID);
            AssociatedStyle foundStyle = AssociatedStyles.FirstOrDefault(i => i.StyleID == styleID);
            AssociatedStyles.Remove(foundStyle);
            
            // Runs after the model removal so each remaining entry compares against the group's
            // DefaultStyleID as it stands now.
            RefreshStyleProperties();
            CoreDataSingleton.Instance.EventAggregator.GetEvent<Events.RefreshStyleEvent>().Publish(foundStyle.refStyle);
        }

        /// <summary>
        /// Raises IsDefault and the SetDefault can-execute change on every entry, because only the
        /// group knows which style is default.
        /// </summary>
        public void RefreshStyleProperties()
        {
            foreach (var assocStyle in AssociatedStyles)
            {
                assocStyle.RefreshDefaultProperty();
            }
        }
       
        public DelegateCommand PasteCommand { get; set; }
        private void PasteExecute(object sender)
        {
            // Reads the clipboard's data stored under the List<ThemeStyle> type format.
            var data = (List<ThemeStyle>)System.Windows.Clipboard.GetDataObject().GetData(typeof(List<ThemeStyle>));
            PasteStyles(data);
        }
        /// <summary>
        /// Styles whose UID is already in the group are skipped, so pasting the same list twice
        /// adds nothing. The clipboard hands back copies, so each added entry links the theme's own
        /// style with that UID, and gets its own RefreshStyleEvent. A UID the theme no longer has
        /// (the style was deleted after it was copied) is skipped.
        /// </summary>
        public void PasteStyles(List<ThemeStyle> styleList)
        {
            foreach (var pastedStyle in styleList)
            {
                if (refStyle.ContainsStyleByID(pastedStyle.UIDAttribute) == false)
                {
                    ThemeStyle themeStyle = CoreDataSingleton.Instance.ThemeContext.GetStyleByID(pastedStyle.UIDAttribute);
                    if (themeStyle == null)
                        continue;
                    refStyle.AddStyleByID(themeStyle.UIDAttribute);
                    AssociatedStyle newStyle = new AssociatedStyle();
                    newStyle.Parent = this;
                    newStyle.refStyle = themeStyle;
                    AssociatedStyles.Add(newStyle);
                    CoreDataSingleton.Instance.EventAggregator.GetEvent<Events.RefreshStyleEvent>().Publish(themeStyle);
                }
            }
            // Runs once after the loop, even when every pasted style was skipped.
            refStyle.ResetDefaultStyle();
        }
        private bool PasteCanExecute(object sender)
        {
            // Paste is enabled only while the clipboard holds data in the List<ThemeStyle> format.
            return System.Windows.Clipboard.GetDataObject().GetDataPresent(typeof(List<ThemeStyle>));
        }

        public DelegateCommand RemoveAllCommand { get; set; }
        /// <summary>
        /// Clears model and view list together, resets the emptied group's default, and publishes
        /// a RefreshStyleEvent for each removed style, as single removal does.
        /// </summary>
        private void RemoveAllExecute(object sender)
        {
            refStyle.RemoveAllStyles();
            refStyle.ResetDefaultStyle();
            // The snapshot is taken before Clear so each removed entry can still be published.
            List<AssociatedStyle> removed = AssociatedStyles.ToList();
            AssociatedStyles.Clear();
            foreach (AssociatedStyle style in removed)
                CoreDataSingleton.Instance.EventAggregator.GetEvent<Events.RefreshStyleEvent>().Publish(style.refStyle);
        }
        private bool RemoveAllCanExecute(object sender)
        {
            // Remove-all is offered only when at least one style is listed.
            return (AssociatedStyles.Count > 0);
        }

        public void RefreshMenuItems()
        {
            PasteCommand.RaiseCanExecuteChanged();
            RemoveAllCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// One style inside a group; Parent must be set before IsDefault, removal or set-default is
    /// used, since all of them go through it.
    /// </summary>
    public class AssociatedStyle : ViewModelBase
    {
        public AssociatedStyle()
        {
            SetDefaultCommand = new DelegateCommand(OnSetDefault, SetDefaultCanExecute);
            RemoveCommand = new DelegateCommand(OnRemove);
        }

        public ControlStyle Parent { get; set; }

        public ThemeStyle refStyle { get; set; }

        public bool IsExpanded
        {
            get; set;
        }

        public string Name
        {
            get
            {
                if (refStyle != null)
                {
                    return refStyle.NameAttribute;
                }
                else
                {
                    return "Invalid Style";
                }
            }
        }

        /// <summary>
        /// Yields 0 when no ThemeStyle is linked.
        /// </summary>
        public uint StyleID
        {
            get
            {
                if (refStyle != null)
                {
                    return refStyle.UIDAttribute;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Compares the group's DefaultStyleID with this entry's ID; with DefaultStyleID 7 and
        /// entries for UIDs 7 and 9, only the first reports true.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return (Parent.refStyle.DefaultStyleID == StyleID);
            }
        }

        public bool IsSelected
        {
            get; set;
        }

        public void RefreshDefaultProperty()
        {
            RaisePropertyChanged("IsDefault");
            SetDefaultCommand.RaiseCanExecuteChanged();
        }

        public DelegateCommand RemoveCommand { get; set; }
        public void OnRemove(object sender)
        {
            Parent.RemoveStyleByID(StyleID);
        }

        public DelegateCommand SetDefaultCommand { get; set; }
        /// <summary>
        /// Writes the new default to the model, then refreshes every sibling so the previous
        /// default's flag turns false and its set-default command becomes available again.
        /// </summary>
        public void OnSetDefault(object sender)
        {
            Parent.refStyle.DefaultStyleID = StyleID;
            Parent.RefreshStyleProperties();
        }
        /// <summary>
        /// Set-default is disabled on the entry that is already the default.
        /// </summary>
        private bool SetDefaultCanExecute(object sender)
        {
            return (!IsDefault);
        }
    }
}
