/*
 * Holds the data passed around by the elements tab. Elements wraps an observable list of URIs that
 * a view can bind to. elementSelectedEventArgs carries the URI of a chosen element, and
 * newElementEventArgs carries the settings for an element about to be created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using System.Windows.Ink;
using VideoVBOXSetup.File_Routines;
using VideoVBOXSetup.Data_Linked_Elements;
using System.Windows.Threading;

namespace VideoVBOXSetup
{
    public class Elements
    {
        ObservableCollection<Uri> list;

        /// <summary>
        /// Setting the same collection instance again does nothing. A different instance replaces
        /// the old one, and the setter raises no change notice either way.
        /// </summary>
        public ObservableCollection<Uri> List
        {
            get { return list; }
            set
            {
                if (value != this.list)
                {
                    this.list = value;
                }
            }
        }

        public Elements()
        {
            this.List = new ObservableCollection<Uri>();
        }
    }

    public class elementSelectedEventArgs : EventArgs
    {
        public readonly Uri imageURI;

        public elementSelectedEventArgs(Uri ImageURI)
        {
            imageURI = ImageURI;
        }
    }

    public class newElementEventArgs : EventArgs
    {
        public readonly ElementType TypeOfElement;
        public readonly object ExtraData;
        public readonly bool makeEditable;
        public readonly bool isSelected;
        public readonly bool isTransparent;
        public readonly string filename;

        public newElementEventArgs(ElementType TypeOfElement) : this(TypeOfElement, string.Empty)
        {
            
        }

        /// <summary>
        /// Used for elements the user creates: editable, selected and opaque, with ExtraData left
        /// null. The one-argument overload sends an empty filename here.
        /// </summary>
        public newElementEventArgs(ElementType TypeOfElement, string filename)
        {
            this.TypeOfElement = TypeOfElement;
            this.makeEditable = true;
            this.isSelected = true;
            this.isTransparent = false;
            this.filename = filename;

        }


        /// <summary>
        /// Used for elements built from existing data: not editable, selection and transparency as
        /// given, and no filename.
        /// </summary>
        public newElementEventArgs(ElementType TypeOfElement, bool isSelected, bool isTransparent, object extraData)
        {
            this.TypeOfElement = TypeOfElement;
            this.ExtraData = extraData;
            this.makeEditable = false;
            this.isSelected = isSelected;
            this.isTransparent = isTransparent;
            this.filename = string.Empty;
        }
    }
}
