/*
 * Defines two settings objects that Json.NET can read and write: a list of signature reasons, and
 * a set of password, logout, login, calibration, archive and sync policy values. Each class has a
 * parameterless constructor marked for Json.NET that sets defaults first, so any property absent
 * from the JSON keeps its default rather than zero, false or null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Torratra.Compliance
{
  [JsonObject]
  public  class SignatureConfiguration
  {
    [JsonConstructor]
    public SignatureConfiguration()
    {
      // Starting with an empty list means Reasons is non-null for a fresh object and for JSON that
      // has no Reasons entry.
      Reasons = new List<string>();
    }
    public List<string> Reasons { get; set; }
  }
  [JsonObject]
  public class PasswordConfiguration
  {
    [JsonConstructor]
    public PasswordConfiguration()
    {
      RequiredPasswordLength = 6;
      SpecialCharactersEnforced = false;
      PasswordExpirationEnforced = false;
      // 365 days; this value is stored even while PasswordExpirationEnforced is false.
      PasswordExpirationTimeSpan = new TimeSpan(365, 0, 0, 0);
      AutomaticLogoutEnabled = false;
      // Ten minutes of inactivity, used only if AutomaticLogoutEnabled is set.
      AutomaticLogoutTime = new TimeSpan(0, 0, 10, 0);
      SaveCommentEnforced = false;
      LoginAttempts = 3;
      ForceDeviceCalibration = false;
      // Plain int with no unit in the type, paired with ForceDeviceCalibration.
      ForceDeviceCalTime = 12;
      AdminOnlyArchive = false;
      SyncOnlySignedOps = false;

    }
    public int RequiredPasswordLength { get; set; }
    public int LoginAttempts { get; set; }
    public bool SpecialCharactersEnforced { get; set; }
    public bool PasswordExpirationEnforced { get; set; }
    public TimeSpan PasswordExpirationTimeSpan { get; set; }
    public bool AutomaticLogoutEnabled { get; set; }
    public TimeSpan AutomaticLogoutTime { get; set; }
    public bool SaveCommentEnforced { get; set; }
    public bool ForceDeviceCalibration { get; set; }
    public int ForceDeviceCalTime { get; set; }
    public bool AdminOnlyArchive { get; set; }
    public bool SyncOnlySignedOps { get; set; }
  }
}
