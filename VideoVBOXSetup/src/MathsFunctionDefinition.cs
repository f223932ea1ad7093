/*
 * Holds one maths function's name, usage text, description and two regular-expression strings,
 * raising PropertyChanged when a property's value changes. The setup window joins the names of all
 * available functions into one case-insensitive alternation regex.
 */
using System.Windows;
using System.ComponentModel;

namespace VideoVBOXSetup
{
    public class MathsFunctionDefinition:INotifyPropertyChanged
    {
        /// <summary>
        /// The values are assigned through the setters. No handler can be attached before the
        /// constructor returns, so these notifications reach no one.
        /// </summary>
        public MathsFunctionDefinition(string Name, string Usage, string Description, string RegEx, string PartialRegEx)
        {
            this.Name = Name;
            this.Usage = Usage;
            this.Description = Description;
            this.RegEx = RegEx;
            this.PartialRegEx = PartialRegEx;
            
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Assigning an equal string raises no event. Strings compare by value, so a
                // different instance with the same text counts as unchanged.
                if (name != value)
                {
                    name = value;
                    OnNotify("Name");
                }
            }
        }

        private string usage;
        public string Usage
        {
            get
            {
                return usage;
            }
            set
            {
                if (usage != value)
                {
                    usage = value;
                    OnNotify("Usage");
                }
            }
        }

        private string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                    OnNotify("Description");
                }
            }
        }

        private string regEx;
        public string RegEx
        {
            get
            {
                return regEx;
            }
            set
            {
                if (regEx != value)
                {
                    regEx = value;
                    OnNotify("RegEx");
                }
            }
        }

        private string partialRegEx;
        public string PartialRegEx
        {
            get
            {
                return partialRegEx;
            }
            set
            {
                if (partialRegEx != value)
                {
                    partialRegEx = value;
                    OnNotify("PartialRegEx");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
