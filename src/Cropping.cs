using System;

namespace MCDx7000_FactorySettingsEditor
{
    /// <summary>
    /// Crop window: offset of the top left corner plus the width and height inherited from
    /// Resolution.
    /// </summary>
    public class Cropping : Resolution
    {

        private UInt16 offsetX;
        private UInt16 offsetY;

        /// <summary>
        /// The base constructor sets width and height first, then the offsets are set here.
        /// </summary>
        public Cropping(UInt16 offsetX, UInt16 offsetY, UInt16 width, UInt16 height):base(width, height)
        {
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public ushort OffsetX { get => offsetX;
            set
            {
                if (SetField(ref offsetX, value))
                {
                    NotifyObjectChanged();
                }
            }
        }

        public ushort OffsetY
        {
            get => offsetY;
            set
            {
                if (SetField(ref offsetY, value))
                {
                    NotifyObjectChanged();
                }
            }
        }

        /// <summary>
        /// Order is offset X, offset Y, width, height, for example "0, 0, 1920, 1080".
        /// </summary>
        public override string ToString()
        {
            return $"{OffsetX}, {OffsetY}, {Width}, {Height}";
        }

        /// <summary>
        /// Hides the base method; offset setters call this copy, and width and height setters still
        /// call the base one.
        /// </summary>
        void NotifyObjectChanged()
        {
            OnPropertyChanged(string.Empty); //signal to abort editing seems to notify about the same object with a string.empty as property name and without this line there is an execption if the content has changed
        }
    }
}
