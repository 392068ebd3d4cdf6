/*
 * Keeps a list of recently used file paths, newest first, capped at the size given to the
 * constructor and never below one. It is filled from Settings.Default.MRUList, a ';'-joined
 * string, and StoreMRU writes it back oldest first, so reloading through AddMRUEntry, which
 * inserts at the front, restores the same order.
 */
using System;
using Zenvatix.Apps.ThemeCreator.Properties;
using System.Collections.Generic;
using System.Linq;

namespace Zenvatix.Apps.ThemeCreator.Model {
    /// <summary>
    /// MRU implementation storing and loading from the Settings.Default instance
    /// </summary>
    public class MRUManager {
        private List<string> _MRUList;
        private int _ListSize;

        public MRUManager(int size = 5) {
            _ListSize = Math.Max(size, 1);
            try {
                // Load failures are swallowed; LoadMRU creates the list before reading, so the
                // manager always starts with a usable, possibly empty, list.
                LoadMRU();
            }
            catch (Exception) {
            }
        }

        public List<string> MRUFileList {
            get {
                List<string> result = new List<string>();
                // A copy is returned, so callers cannot change the stored order.
                foreach (string item in _MRUList) {
                    result.Add(item);
                }
                return result;
            }
        }

        private void LoadMRU() {
            _MRUList = new List<string>();

            List<string> items = Settings.Default.MRUList.Split(';').ToList();
            foreach (string item in items) {
                AddMRUEntry(item);
            }
        }

        public void StoreMRU() {
            string csv = string.Empty;
            // Example: [a, b, c] with a newest is written as "c;b;a"; loading adds c, then b and a
            // each at the front, giving [a, b, c] again.
            for (int i = _MRUList.Count - 1; i >= 0; i--) {
                if (i == (_MRUList.Count - 1)) {
                    csv = _MRUList[i];
                }
                else {
                    csv = csv + ";" + _MRUList[i];
                }
            }
            Settings.Default.MRUList = csv;
        }

        public void RemoveMRUEntry(string filename) {
            while (_MRUList.Contains(filename)) {
                _MRUList.Remove(filename);
            }
        }

        public void AddMRUEntry(string filename) {
            RemoveMRUEntry(filename);

            if (!string.IsNullOrEmpty(filename)) {
                _MRUList.Insert(0, filename);
            }

            // Overflow is cut from the end, so the oldest entries go: with size 2, adding a to [b,
            // c] gives [a, b].
            while (_MRUList.Count > _ListSize) {
                _MRUList.RemoveAt(_ListSize);
            }
        }

        public string GetMostRecentFilepath() {
            if (_MRUList.Count > 0) {
                return _MRUList[0];
            }
            return string.Empty;
        }
    }
}
