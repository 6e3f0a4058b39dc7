/*
 * Lets one property change also announce other properties of this object. Connect records a map
 * per source object from a source property name to the names of this object's dependent
 * properties. Entry 0 always describes this object itself, and each further entry holds a weak
 * reference to an outside object whose PropertyChanged is subscribed. The overridden SetProperty
 * raises the dependents of this object's own properties, and ConnectedPropertyChanged does the
 * same for changes on outside objects, dropping entries whose object has been collected.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System;

namespace TelviTia.min.Data {
    [System.Serializable]
    public abstract class ConnectableBindableBase : BindableBase {

        /// <summary>
        /// Null until the first Connect call; from then on, index 0 is this object's own map and
        /// later entries belong to outside targets.
        /// </summary>
        private List<KeyValuePair<WeakReference, Dictionary<string, List<string>>>> ConnectedProperties;

        public void Connect(string property, params string[] otherProperties) {
            Connect(property, null, otherProperties);
        }

        public void Connect(string property, INotifyPropertyChanged target, params string[] otherProperties) {
            if (ConnectedProperties == null) {
                ConnectedProperties = new List<KeyValuePair<WeakReference, Dictionary<string, List<string>>>>();
                // Creating the self entry first is what makes ConnectedProperties[0] this object's
                // own map everywhere else.
                ConnectedProperties.Add(new KeyValuePair<WeakReference, Dictionary<string, List<string>>>(new WeakReference(this), new Dictionary<string, List<string>>()));
            }
            Dictionary<string, List<string>> targetDict;
            if (target == null)
                targetDict = ConnectedProperties[0].Value;
            else {
                // When no entry matches, SingleOrDefault yields a default pair whose Value is
                // null, and that null sends control into the branch that adds a new entry.
                targetDict = ConnectedProperties.SingleOrDefault(p => p.Key.Target == target).Value;
                if (targetDict == null) {
                    targetDict = new Dictionary<string, List<string>>();
                    ConnectedProperties.Add(new KeyValuePair<WeakReference, Dictionary<string, List<string>>>(new WeakReference(target), targetDict));
                    // The subscription is made only once per target, at the moment its entry is
                    // created, so repeated Connect calls do not add duplicate handlers.
                    target.PropertyChanged += ConnectedPropertyChanged;
                }
            }
            // Example: Connect("Total", "Price", "Count") maps Price to [Total] and Count to
            // [Total]; calling it again adds nothing because existing names are skipped.
            foreach (string otherP in otherProperties) {
                if (!targetDict.ContainsKey(otherP)) targetDict[otherP] = new List<string>();
                if (!targetDict[otherP].Contains(property)) targetDict[otherP].Add(property);
            }
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) {
            if (base.SetProperty<T>(ref storage, value, propertyName)) {
                if (ConnectedProperties != null)
                if (ConnectedProperties[0].Value.ContainsKey(propertyName)) {
                    // Dependents are announced only after the base call returned true, so setting
                    // an unchanged value notifies nothing extra.
                    ConnectedProperties[0].Value[propertyName]?.ForEach(p => {
                        OnPropertyChanged(p);
                    });
                }
                return true;
            }
            return false;
        }

        private void ConnectedPropertyChanged(object sender, PropertyChangedEventArgs e) {
            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = ConnectedProperties.Count - 1; i >= 0; i--) {
                if (!ConnectedProperties[i].Key.IsAlive) {
                    ConnectedProperties.RemoveAt(i);
                    continue;
                }
                if (ConnectedProperties[i].Key.Target == sender) {
                    if (ConnectedProperties[i].Value.ContainsKey(e.PropertyName)) {
                        ConnectedProperties[i].Value[e.PropertyName].ForEach(p => {
                            OnPropertyChanged(p);
                        });
                    }
                }
            }
        }
    }
}
