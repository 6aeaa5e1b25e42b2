/*
 * Component that exposes two events reporting that the items panel or the sub-items panel has
 * finished hiding. The private raising methods pass this component as sender with empty arguments.
 */
using System;
using UnityEngine;

namespace Zalvitor
{
  public class ListEventHandler : MonoBehaviour
  {
    public ListEventHandler()
    {
    }

    public event EventHandler ItemsPanelHideCompleted;

    public event EventHandler SubItemsPanelHideCompleted;
 
    // Use this for initialization
    void Start () 
    {
    }
    
    // Update is called once per frame
    void Update () 
    {
    }

    private void OnSubItemsPanelHideCompleted()
    {
      // The null check skips raising the event when nobody has subscribed.
      if (this.SubItemsPanelHideCompleted != null)
        this.SubItemsPanelHideCompleted(this, EventArgs.Empty);
    }

    private void OnItemsPanelHideCompleted()
    {
      if (this.ItemsPanelHideCompleted != null)
        this.ItemsPanelHideCompleted(this, EventArgs.Empty);
    }
  }
}
