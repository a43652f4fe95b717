using System;
using System.Dynamic;

namespace Utilities.MVVM
{
    /// <summary>
    /// Base of the view models: a display name, and change notification named by a lambda on the
    /// derived view model itself.
    /// </summary>
    public abstract class ViewModelBase : PropertyChangedModel
    {
        private string _displayName;
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the property the lambda reads, e.g. OnPropertyChanged(o => o.Name)
        /// in any derived class: the lambda is run once on a recorder that notes the member name.
        /// </summary>
        protected void OnPropertyChanged(Func<dynamic, object> property)
        {
            var recorder = new MemberNameRecorder();
            property(recorder);
            OnPropertyChanged(recorder.MemberName);
        }

        /// <summary>
        /// Has no public members, so every member read on it reaches TryGetMember.
        /// </summary>
        private sealed class MemberNameRecorder : DynamicObject
        {
            internal string MemberName;

            public override bool TryGetMember(GetMemberBinder binder, out object result)
            {
                MemberName = binder.Name;
                result = null;
                return true;
            }
        }
    }
}
