/*
 * Holds the SNMP settings for one scanner and moves them between an options loader and writer, on
 * top of the base scanner options. The constructor reads each setting from the loader and fills in
 * defaults where keys are missing. Save writes the settings back, but skips values that a later
 * load would restore as defaults anyway. Authentication and privacy choices are stored as text,
 * and paired GetString and Parse helpers map enum values to resolved strings and back, so a saved
 * choice reads back as the same value. PduType and MibBrowser are set only in code and are never
 * stored.
 */
using System;
using System.Collections.Generic;
using Sysavik.PelroTec.Plugins.API;
using Sysavik.PelroTec.Plugins.SNMP.Security;

namespace Sysavik.PelroTec.Plugins.SNMP
{
  public class SnmpOptions:ScannerOptions
  {
    private SnmpVersion m_version;
    private string m_community;
    private string m_username;
    private AuthenticationMethod m_authentication;
    private string m_authPassword;
    private PrivacyProtocol m_privacy;
    private string m_privacyPassword;
    private bool m_inactiveByValue;
    private long m_inactiveMinValue;
    private long m_inactiveMaxValue;
    private IMibBrowser m_mibBrowser;
    private PduType m_pduType;

    /// <summary>
    /// The constructor adds exactly one OID, and Save reads only index 0, so the list must hold at
    /// least one entry and any further entries are not persisted.
    /// </summary>
    public readonly List<string> OidList = new List<string>();

    public SnmpOptions(IOptionsLoader loader)
      : base(loader)
    {
      string oid = loader.GetStringDef(StringResolver.ResolveString(2031761226), string.Empty);
      // When no OID is stored, a fixed default OID is used and Unit is switched to DeciBit; when
      // an OID is stored, Unit stays as the base options loaded it.
      if (string.IsNullOrEmpty(oid))
      {
        oid = StringResolver.ResolveString(2031761232);
        Unit = MeasurementUnit.DeciBit;
      }
      OidList.Add(oid);

      // The stored integer is cast straight to the enum with no range check. A missing key yields
      // SNMPv2.
      Version = (SnmpVersion)loader.GetIntDef(StringResolver.ResolveString(2031761256), (int)SnmpVersion.SNMPv2);
      Community = loader.GetStringDef(StringResolver.ResolveString(2031761274), StringResolver.ResolveString(2031761546));
      UserName = loader.GetStringDef(StringResolver.ResolveString(2031761559), string.Empty);
      // Empty or unrecognized text parses to None, so a missing key and an unknown name give the
      // same result.
      Authentication = ParseAuthentication(loader.GetStringDef(StringResolver.ResolveString(2031761574), string.Empty));
      Privacy = ParsePrivacyProtocol(loader.GetStringDef(StringResolver.ResolveString(2031761595), string.Empty));

      InactiveByValue = loader.GetBoolDef(StringResolver.ResolveString(2031761605), false);
      InactiveMinValue = loader.GetLongDef(StringResolver.ResolveString(2031761631), 0);       
      InactiveMaxValue = loader.GetLongDef(StringResolver.ResolveString(2031761654), 0);

      // Both passwords are read whatever methods were loaded, but Save writes each one only when
      // its matching method is not None.
      AuthPassword = loader.GetPassword(StringResolver.ResolveString(2031761417));
      PrivacyPassword = loader.GetPassword(StringResolver.ResolveString(2031761436));

      // Not read from the loader, so every newly loaded options object starts with Get.
      PduType = PduType.Get;
    }

    public override void Save(IOptionsWriter writer)
    {
      // Base settings are written first and the SNMP keys follow.
      base.Save(writer);

      writer.SetString(StringResolver.ResolveString(2031761226), OidList[0]);

      writer.SetInt(StringResolver.ResolveString(2031761256), (int)Version);
      // Only one credential is written: the user name for SNMPv3, or the community for any other
      // version. The unwritten one reads back as its loader default on the next load.
      if (Version == SnmpVersion.SNMPv3)
        writer.SetString(StringResolver.ResolveString(2031761559), UserName);
      else
        writer.SetString(StringResolver.ResolveString(2031761274), Community);

      if (Authentication != AuthenticationMethod.None)
        writer.SetString(StringResolver.ResolveString(2031761574), GetString(Authentication));
      if (Privacy != PrivacyProtocol.None)
        writer.SetString(StringResolver.ResolveString(2031761595), GetString(Privacy));

      // A value equal to its load default (false or 0) is skipped. The constructor uses the same
      // defaults, so an InactiveMinValue of 0 is not written and still reloads as 0.
      if (InactiveByValue)
        writer.SetBool(StringResolver.ResolveString(2031761605), InactiveByValue);
      if (InactiveMinValue != 0)
        writer.SetLong(StringResolver.ResolveString(2031761631), InactiveMinValue);
      if (InactiveMaxValue != 0)
        writer.SetLong(StringResolver.ResolveString(2031761654), InactiveMaxValue);

      if (Authentication != AuthenticationMethod.None)
        writer.SetPassword(StringResolver.ResolveString(2031761417), AuthPassword);
      if (Privacy != PrivacyProtocol.None)
        writer.SetPassword(StringResolver.ResolveString(2031761436), PrivacyPassword);
    }

    /// <summary>
    /// Returns an empty string for None and for any value the switch does not list, and
    /// ParseAuthentication maps that back to None.
    /// </summary>
    private static string GetString(AuthenticationMethod method)
    {
      switch (method)
      {
        case AuthenticationMethod.None: return string.Empty;
        case AuthenticationMethod.MD5: return StringResolver.ResolveString(2031761462);
        case AuthenticationMethod.SHA1: return StringResolver.ResolveString(2031761468);
      }

      return string.Empty;
    }

    /// <summary>
    /// Compares against the same resolved strings that GetString returns, so GetString(SHA1) parses
    /// back to SHA1. The comparison is exact ordinal equality.
    /// </summary>
    private static AuthenticationMethod ParseAuthentication(string method)
    {
      if (method == StringResolver.ResolveString(2031761462))
        return AuthenticationMethod.MD5;
      if (method == StringResolver.ResolveString(2031761468))
        return AuthenticationMethod.SHA1;
      return AuthenticationMethod.None;
    }


    /// <summary>
    /// Uses the same scheme as for authentication: None and any unlisted value give an empty
    /// string, which ParsePrivacyProtocol turns into None.
    /// </summary>
    private static string GetString(PrivacyProtocol protocol)
    {
      switch (protocol)
      {
        case PrivacyProtocol.None: return string.Empty;
        case PrivacyProtocol.DES: return StringResolver.ResolveString(2031761483);
        case PrivacyProtocol.AES128: return StringResolver.ResolveString(2031761489);
        case PrivacyProtocol.AES192: return StringResolver.ResolveString(2031761506);
        case PrivacyProtocol.AES256: return StringResolver.ResolveString(2031761519);
        case PrivacyProtocol.TripleDES: return StringResolver.ResolveString(2031761528);
      }

      return string.Empty;
    }

    /// <summary>
    /// Tests the five names in order with exact equality; anything else, including empty text,
    /// yields None.
    /// </summary>
    private static PrivacyProtocol ParsePrivacyProtocol(string protocol)
    {
      if (protocol == StringResolver.ResolveString(2031761483))
        return PrivacyProtocol.DES;
      if (protocol == StringResolver.ResolveString(2031761489))
        return PrivacyProtocol.AES128;
      if (protocol == StringResolver.ResolveString(2031761506))
        return PrivacyProtocol.AES192;
      if (protocol == StringResolver.ResolveString(2031761519))
        return PrivacyProtocol.AES256;
      if (protocol == StringResolver.ResolveString(2031761528))
        return PrivacyProtocol.TripleDES;
      return PrivacyProtocol.None;
    }

    public SnmpVersion Version
    {
      get { return m_version; }
      set { m_version = value; }
    }

    public string Community
    {
      get { return m_community; }
      set { m_community = value; }
    }

    public string UserName
    {
      get { return m_username; }
      set { m_username = value; }
    }

    public AuthenticationMethod Authentication
    {
      get { return m_authentication; }
      set { m_authentication = value; }
    }

    public string AuthPassword
    {
      get { return m_authPassword; }
      set { m_authPassword = value; }
    }

    public PrivacyProtocol Privacy
    {
      get { return m_privacy; }
      set { m_privacy = value; }
    }

    public string PrivacyPassword
    {
      get { return m_privacyPassword; }
      set { m_privacyPassword = value; }
    }

    public bool InactiveByValue
    {
      get { return m_inactiveByValue; }
      set { m_inactiveByValue = value; }
    }

    public long InactiveMinValue
    {
      get { return m_inactiveMinValue; }
      set { m_inactiveMinValue = value; }
    }

    public long InactiveMaxValue
    {
      get { return m_inactiveMaxValue; }
      set { m_inactiveMaxValue = value; }
    }

    /// <summary>
    /// Never loaded or saved, so it stays null until code sets it.
    /// </summary>
    public IMibBrowser MibBrowser
    {
      get { return m_mibBrowser; }
      set { m_mibBrowser = value; }
    }

    public PduType PduType
    {
      get { return m_pduType; }
      set { m_pduType = value; }
    }
  }
}
