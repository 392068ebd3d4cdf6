/*
 * Describes controls, their styles and each style's named states, read by XmlSerializer from XML
 * files in a shared application-data folder. ReferenceControlList.ReadControls loads each file
 * into Controls, and a style turns a state number into a display label through GetStateLabel.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using Zenvatix.Apps.ThemeCreator.Model.Fonts;
using System.Windows;

namespace Zenvatix.Apps.ThemeCreator.Model {
    [Serializable]
    [XmlType(TypeName = "State")]
    public class ReferenceControlState {
        [XmlAttribute("Title")]
        public string Name;

        public ReferenceControlState() {
        }
    }

    [Serializable]
    [XmlType(TypeName = "Style")]
    public class ReferenceControlStyle {
        [XmlAttribute("Name")]
        public string Name;

        [XmlAttribute("MultiMode")]
        public bool IsMultiMode;

        /// <summary>
        /// Serialised as a States element wrapping one State element per entry, since the item type
        /// is named State.
        /// </summary>
        public List<ReferenceControlState> States = new List<ReferenceControlState>();

        [XmlIgnore]
        public string DisplayName { get { return Name; } }

        public int CountStates() {
            return States.Count;
        }

        /// <summary>
        /// In multi-mode the states repeat once per mode: with states Up, Over, Down, state 4 gives
        /// mode 4 / 3 = 1 and name index 4 % 3 = 1, so "Mode 1:Over" when total exceeds 3 and plain
        /// "Over" otherwise. Without multi-mode, a number past the last state keeps "State n", as
        /// does a multi-mode style with no states.
        /// </summary>
        public string GetStateLabel(int state, int total) {
            string result = string.Format("State {0}", state);
            int numStates = CountStates();

            if (IsMultiMode) {
                if (numStates > 0) {
                    int mul = state / numStates;
                    int mod = state % numStates;
                    if (total > numStates) {
                        result = string.Format("Mode {0}:{1}", mul, States[mod].Name);
                    } else {
                        result = States[mod].Name;
                    }
                }
            } else {
                if (state < numStates) {
                    result = States[state].Name;
                }
            }
            return result;
        }
    }

    [Serializable]
    [XmlType(TypeName = "Control")]
    public class ReferenceControl {
        [XmlAttribute("Name")]
        public string Name;

        public List<ReferenceControlStyle> Styles = new List<ReferenceControlStyle>();

        [XmlIgnore]
        public string DisplayName { get { return Name; } }

        public string EnumerateStyles() {
            return "hello";
        }

        public ReferenceControl() {
        }
    }

    public class ReferenceControlList {
        public List<ReferenceControl> Controls = new List<ReferenceControl>();

        public void ReadControls() {
            try {
                // Only the top level of the folder is searched, and Controls is not cleared first,
                // so each call appends to what is already loaded.
                string xmlFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Zenvatix\Theme Creator\XML";
                string[] filelist = Directory.GetFiles(xmlFolder, "*.xml", SearchOption.TopDirectoryOnly);
                foreach (string file in filelist) {
                    XmlSerializer objXmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(ReferenceControl));
                    // FileShare.ReadWrite lets a file be read even while another process has it
                    // open for writing.
                    System.Xml.XmlTextReader txtReader = new System.Xml.XmlTextReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                    // With no resolver, DTDs and external entities named in a file are not
                    // fetched.
                    txtReader.XmlResolver = null;
                    try {
                        // A file that does not deserialise as a Control is skipped without notice;
                        // only failures around the folder lookup, such as a missing folder, reach
                        // the message box.
                        ReferenceControl rCtrl = (ReferenceControl)objXmlSerializer.Deserialize(txtReader);
                        Controls.Add(rCtrl);
                    }
                    catch (Exception) {
                    }
                    finally {
                        txtReader.Close();
                    }
                }
            }
            catch (Exception ex) {
                System.Windows.MessageBox.Show("Unable to load control state reference files.\n" + ex.Message, "Control Reference Library Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
