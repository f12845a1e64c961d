/*
 * Declares six enumerations of fixed integer codes for the add-in: mail status values, command
 * types, a mail kind, rule-match results, version levels and an address-check choice.
 */
namespace VALNENEX.ComAddIns
{
  public enum TBMDMailPropertyStatus
  {
    mpsNoStatus = 0,
    mpsOk = 1,
    mpsCancel = 2,
    mpsStarted = 3,
    mpsErrorWriteMailFile = 4,
    mpsErrorWriteExportFile = 5,
    mpsNoArchiveExceptRuleTo = 6,
    mpsNoArchiveExceptRuleSender = 7,
    mpsNoAccountDefineUser = 8,
    mpsNoAccountDefineSender = 9,
    mpsNTCSError = 10,
    mpsDialogList = 11,
    mpsDialogExceptList = 12 
  }

  public enum TBMDCommandType
  {
    ctDefault = 0,
    ctInfo = 1,
    ctMenu = 2,
    ctMailArchiveClose = 3,
    ctMailArchiveSend = 4,
    ctTask = 5,
    ctMailArchiveDelete = 6,
    ctMailArchiveAttachment = 7,
    ctTicket = 8,
    ctShowLog = 9,
    ctEinsatz = 10,
    ctMailArchiveSendDialog = 11,
    ctFIBU = 12,
    ctMailArchiveOpenDialog = 13,
    ctTicketNew = 14,
    ctTicketAdd = 15,
    ctMailArchiveBackground = 16
  }

  /// <summary>
  /// Numbering starts at 1, so a default-initialized field of this type holds 0, which matches no
  /// named member.
  /// </summary>
  public enum TBMDMailKz
  {
    mkGetMail = 1,
    mkSendMail = 2,
    mkNone = 3
  }

  public enum TBMDMailRuleResult
  {
    mrrNotFound = 0,
    mrrFound = 1,
    mrrSpecialFound = 2,
    mrrRuleExcept = 3
  }

  public enum TBMDOfficeVersion
  {
    ov2000 = 0,
    ov2003 = 1,
    ov2007 = 2,
    ov2010 = 3,
    ov2013 = 4
  }

  /// <summary>
  /// This is not a flags enum, so caBoth is its own value 2 and not caTo | caFrom, which would be
  /// 1.
  /// </summary>
  public enum TBMDCheckAddressType
  {
    caTo = 0,
    caFrom = 1,
    caBoth = 2
  }
}
