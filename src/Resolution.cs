using System;

namespace MCDx7000_FactorySettingsEditor
{
    /// <summary>
    /// Width and height pair shown as "width, height", raising change notifications so grid edits
    /// of either part refresh the row.
    /// </summary>
    public class Resolution : MCDx7000_FactorySettingsEditor.Model.ModelBase
    {
        private UInt16 width;
        private UInt16 height;

        public Resolution(UInt16 width, UInt16 height)
        {
            Width = width;
            Height = height;
        }

        public UInt16 Width { get => width;
            set
            {
                // SetField returns true only when the value actually changed, so unchanged writes
                // raise no extra notification.
                if(SetField(ref width, value))
                {
                    NotifyObjectChanged();
                }
            }
        }

        public UInt16 Height
        {
            get => height;
            set
            {
                if (SetField(ref height, value))
                {
                    NotifyObjectChanged();
                }
            }

        }

        public override string ToString()
        {
            return $"{Width}, {Height}";
        }

        /// <summary>
        /// An empty property name tells bindings that the whole object changed, not just one
        /// property.
        /// </summary>
        void NotifyObjectChanged()
        {
            OnPropertyChanged(string.Empty); //signal to abort editing seems to notify about the same object with a string.empty as property name and without this line there is an execption if the content has changed
        }
    }
}
