/*
 * Turns a stored DbEvents row into a display object. The constructor copies the row's fields and
 * converts its Created value through GlobalDateTime into a DateTimeOffset. Type and Action are
 * hidden from property grids, and their string forms are exposed instead.
 */
using Torratra.Common;
using Torratra.Compliance.ORM.VirtualObjects;
using Torratra.DataTypes;
using System;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Authentication;
using System.Security.Policy;

namespace Torratra.Compliance
{
  public class Events : DbEvents
  {
    public Events(DbEvents dbEvents)
    {
      // Conversion goes through GlobalDateTime instead of using the stored value directly.
      Created = new GlobalDateTime(dbEvents.Created).ToDateTime();
      Action = dbEvents.Action;
      Details = dbEvents.Details;
      DeviceSerialNum = dbEvents.DeviceSerialNum;
      EventId = dbEvents.EventId;
      Type = dbEvents.Type;
      UserId = dbEvents.UserId;
    }

    /// <summary>
    /// Declared with new, so this hides the inherited Created and holds the converted
    /// DateTimeOffset.
    /// </summary>
    public DateTimeOffset Created { get; set; }

    public string EventActionString => Action.AsString();
    public string EventTypeString => Type.AsString();
    /// <summary>
    /// The constructor leaves FullName unset, so the caller must fill it in.
    /// </summary>
    public string FullName { get; set; }

    [Browsable(false)]
    public override EventType Type { get; set; }
    [Browsable(false)]
    public override EventAction Action { get; set; }
  }
}
