using System;
using System.Collections.Generic;

using MonoMac.AppKit;
using MonoMac.Foundation;

using LordaNo.CustomValues;
using PeldeLia;

namespace LordaNo.Animation {
  /// <summary>
  /// A plain holder with no checks or events, so whoever updates playback must keep these values
  /// consistent with each other.
  /// </summary>
  public class ImageViewerState {

    public ImageViewerState() {

    }
    
    private int MyCurrentImage;
    /// <summary>
    /// Starts at -1, outside the valid index range, so before any image has been recorded as shown
    /// it cannot match any real image index.
    /// </summary>
    private int MyLastImage = -1;
    private ImageViewState MyCurrentState;
    /// <summary>
    /// A speed of 1 is the starting rate; the setter accepts any value, including zero or negative.
    /// </summary>
    private Double MySpeed = 1;
    private double MyCurrentStateTime;
    private bool MyCurrentPlaying = true;
    /// <summary>
    /// Playback starts moving forward through the sequence, and starts in the mode that
    /// CurrentPlaying reports as true.
    /// </summary>
    private bool MyMoveNext = true;
    private ImageList MyList;
    /// <summary>The list of images to display</summary>
    /// <value>The list to display</value>
    public ImageList List {
      get { return MyList; }
      set { MyList = value; }
    }
    /// <summary>to determine if the image will look at the next or previous image</summary>
    /// <value><c>true</c> if [move next]; otherwise, <c>false</c>.</value>
    public bool MoveNext {
      get { return MyMoveNext; }
      set { MyMoveNext = value; }
    }

    /// <summary> to determine if "Singe 360" or "Repeat 360" is the current status of the image </summary>
    /// <value><c>true</c> if swith; otherwise repeat, <c>false</c>.</value>
    public bool CurrentPlaying {
      get { return MyCurrentPlaying; }
      set { MyCurrentPlaying = value; }
    }

    /// <summary> the playback sped of the visualization</summary>
    /// <value>The speed. Default Value 1 </value>
    public Double Speed {
      get { return MySpeed; }
      set { MySpeed = value; }
    }

    /// <summary> The point of the cycle </summary>
    /// <example>0.5 would display a half through image (not alway 180degrees because of step size, etc.)</example> 
    /// <value> between 0.0 and 1.0</value>
    public double CurrentStateTime {
      get { return MyCurrentStateTime; }
      // Values outside 0.0 to 1.0 are stored as given.
      set { MyCurrentStateTime = value; }
    }
    
    /// <summary> The current state of the viewer </summary>
    public ImageViewState CurrentState {
      get { return MyCurrentState; }
      set { MyCurrentState = value; }
    }
    
    /// <summary> The current image to be displayed </summary>
    /// <value> between 0 and total amount of images -1 </value>
    public int CurrentImage {
      get { return MyCurrentImage; }
      // Not checked against the list, so replacing List can leave this index out of range.
      set { MyCurrentImage = value; }
    }
    
    /// <summary> The previously displayed image</summary>
    /// <value> between 0 and total amount of images -1 </value>
    public int LastImage {
      get { return MyLastImage; }
      set { MyLastImage = value; }
    }
  }
}
