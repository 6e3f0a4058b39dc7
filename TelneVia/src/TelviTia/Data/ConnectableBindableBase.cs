/*
 * Makes a change to one property also raise change notices for other property names. The source
 * can be this object's own SetProperty or an event from another INotifyPropertyChanged object.
 * Connect records, per source, a map from source property name to the dependent names to announce,
 * and Disconnect removes them. Entry 0, created on the first Connect, stands for this object and
 * is read by SetProperty. Later entries hold targets, each subscribed to ConnectedPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Linq;

namespace TelviTia.Data
{
    [Serializable]
    public abstract class ConnectableBindableBase : BindableBase
    {
        /// <summary>
        /// Each pair holds a weak reference to a source and that source's map from property name to
        /// dependent names, so the list itself does not keep targets alive.
        /// </summary>
        private List<KeyValuePair<WeakReference, Dictionary<string, List<string>>>> ConnectedProperties;

        public void Connect(string property, params string[] otherProperties)
        {
            Connect(property, null, otherProperties);
        }

        /// <summary>
        /// Example: Connect("FullName", "First", "Last") makes a change of First or Last also raise
        /// a change for FullName.
        /// </summary>
        public void Connect(string property, INotifyPropertyChanged target, params string[] otherProperties)
        {
            if (ConnectedProperties == null)
            {
                ConnectedProperties = new List<KeyValuePair<WeakReference, Dictionary<string, List<string>>>>();
                ConnectedProperties.Add(new KeyValuePair<WeakReference, Dictionary<string, List<string>>>(new WeakReference(this), new Dictionary<string, List<string>>()));
            }

            Dictionary<string, List<string>> propMap;
            if (target == null)
            {
                propMap = ConnectedProperties[0].Value;
            }
            else
            {
                // When no entry matches, SingleOrDefault yields a default pair whose Value is
                // null, which the check below tests.
                propMap = ConnectedProperties.SingleOrDefault(p => p.Key.Target == target).Value;

                if (propMap == null)
                {
                    propMap = new Dictionary<string, List<string>>();
                    ConnectedProperties.Add(new KeyValuePair<WeakReference, Dictionary<string, List<string>>>(new WeakReference(target), propMap));
                    // The handler is attached only when the target's entry is created, so repeated
                    // Connect calls for one target add no second subscription.
                    target.PropertyChanged += ConnectedPropertyChanged;
                }
            }

            foreach (var o in otherProperties)
            {
                if (!propMap.ContainsKey(o))
                    propMap[o] = new List<string>();

                // Duplicate names are skipped, so repeating a Connect call raises no extra notice.
                if (!propMap[o].Contains(property))
                    propMap[o].Add(property);
            }
        }
        
        public void Disconnect(string property, params string[] otherProperties)
        {
            Disconnect(property, null, otherProperties);
        }

        /// <summary>
        /// Nothing happens before the first Connect. A target that was never connected gives a null
        /// propMap, and the call returns unchanged.
        /// </summary>
        public void Disconnect(string property, INotifyPropertyChanged target, params string[] otherProperties)
        {
            if (ConnectedProperties != null)
            {
                Dictionary<string, List<string>> propMap;
                if (target == null)
                {
                    propMap = ConnectedProperties[0].Value;
                }
                else
                {
                    propMap = ConnectedProperties.SingleOrDefault(p => p.Key.Target == target).Value;
                }

                if (propMap != null)
                {
                    foreach (var o in otherProperties)
                    {
                        // A source key goes once its last dependent name is removed.
                        if (propMap.ContainsKey(o) && propMap[o].Remove(property) && propMap[o].Count == 0)
                            propMap.Remove(o);
                    }

                    // A target with nothing left connected is dropped and no longer listened to.
                    if (propMap.Count == 0 && target != null)
                    {
                        var r = ConnectedProperties.SingleOrDefault(p => p.Key.Target == target);
                        ConnectedProperties.Remove(r);
                        target.PropertyChanged -= ConnectedPropertyChanged;
                    }
                }
            }
        }

        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            var changed = base.SetProperty(ref storage, value, propertyName);

            if (changed)
            {
                // The dependent names are raised only after the base call has raised the changed
                // property's own notice.
                if (ConnectedProperties != null && ConnectedProperties[0].Value.ContainsKey(propertyName))
                {
                    ConnectedProperties[0].Value[propertyName]?.ForEach(p => OnPropertyChanged(p));
                }
            }

            return changed;
        }

        void ConnectedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs backwards so RemoveAt does not shift entries still to visit. Dead targets are
            // pruned only here, when some target raises an event. Entry 0 is this object itself,
            // which no target raises; it is skipped, as its reference is dead while a finalizer runs.
            for (int i = ConnectedProperties.Count - 1; i > 0; i--)
            {
                if (!ConnectedProperties[i].Key.IsAlive)
                    ConnectedProperties.RemoveAt(i);
                else if (ConnectedProperties[i].Key.Target == sender)
                {
                    if (ConnectedProperties[i].Value.ContainsKey(e.PropertyName))
                    {
                        // Example: after Connect("Total", order, "Price"), order raising Price
                        // makes this object raise Total.
                        ConnectedProperties[i].Value[e.PropertyName].ForEach(p => OnPropertyChanged(p));
                    }
                }
            }
        }
    }
}
