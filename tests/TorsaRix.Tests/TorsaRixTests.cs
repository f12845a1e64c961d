// Tests of the TorsaRix plug-in (009): the plug-in is created as the Hydra host does (the class
// marked [Plugin]) and driven through ITorsaRix against the stand-in Exchange server.
using System;
using System.IO;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using RemObjects.Hydra;
using VALNENEX.TorsaRix;
using Xunit;

namespace TorsaRix.Tests
{
  public class TorsaRixTests : IDisposable
  {
    const string MAIL = "anna.berger@example.com";
    /// <summary>
    /// Per-test scratch directory, unique through the Guid, holding the "att" attachment directory,
    /// the log file and every file made by WriteFile; Dispose removes it recursively.
    /// </summary>
    readonly string FDir;
    readonly ITorsaRix FPlugin;
    /// <summary>
    /// User passed to almost every plug-in call; tests change its folder names (MailFolder and
    /// others), which lasts only for that test because xUnit builds a new class instance per test.
    /// </summary>
    readonly IBMDSyncUserObj FUser;

    /// <summary>
    /// Builds a fresh plug-in for every test against a server that has just been emptied, so no
    /// test sees items left by another.
    /// </summary>
    public TorsaRixTests()
    {
      // ExchangeServer is used through static members, so its state outlives a test instance; it
      // is reset before the mailbox is added.
      ExchangeServer.Reset();
      ExchangeServer.AddMailbox(MAIL, "Anna Berger");
      FDir = Path.Combine(Path.GetTempPath(), "torsarix-tests-" + Guid.NewGuid().ToString("N"));
      // The attachment directory must exist before InitPlugin gets it, since attachments are later
      // written straight into it.
      Directory.CreateDirectory(Path.Combine(FDir, "att"));
      FPlugin = CreatePlugin();
      // The log path and the "TEST" argument recur later: the log test expects " BU:TEST " in each
      // line, and the public folder test expects the registry cache value to be named "TEST_" plus
      // the folder name.
      Assert.Equal(0, FPlugin.InitPlugin(ExchangeServer.EwsUrl, false, false, false, false, Path.Combine(FDir, "att"), Path.Combine(FDir, "torsarix.log"), "TEST", 0));
      FUser = FPlugin.CreateUserObj();
      FUser.UserName = "anna.berger";
      FUser.MailAddress = MAIL;
      // ProfileID ends up in the push subscription URL ("…/2P1.html", with the 2 passed to
      // SubscribeEvent).
      FUser.ProfileID = "P1";
    }

    /// <summary>
    /// Disposes the plug-in first, then deletes the scratch directory with its log and attachment
    /// files.
    /// </summary>
    public void Dispose()
    {
      ((IDisposable)FPlugin).Dispose();
      Directory.Delete(FDir, true);
    }

    /// <summary>
    /// Takes the first type in the plug-in's assembly that declares PluginAttribute itself
    /// (inherited attributes are not looked at) and runs its parameterless constructor; First
    /// throws if there is none. Also used for the uninitialised instance in the error path test.
    /// </summary>
    static ITorsaRix CreatePlugin()
    {
      Type lType = typeof(ITorsaRix).Assembly.GetTypes().First(t => t.IsDefined(typeof(PluginAttribute), false));
      return (ITorsaRix)Activator.CreateInstance(lType);
    }

    /// <summary>
    /// Builds an appointment without sending it; the end is start plus AMinutes, so the default of
    /// 60 minutes comes back as Duration 3600, i.e. in seconds.
    /// </summary>
    IBMDSyncAppointmentObj App(string ABMDID, string ASubject, DateTime AStart, int AMinutes = 60)
    {
      IBMDSyncAppointmentObj lApp = FPlugin.CreateAppointmentObj();
      lApp.BMDID = ABMDID;
      lApp.Subject = ASubject;
      lApp.StartDate = AStart;
      lApp.EndDate = AStart.AddMinutes(AMinutes);
      return lApp;
    }

    /// <summary>
    /// Asserts the return code instead of returning it: callers pass 214 as AExpected to check that
    /// a lookup fails, and otherwise get the filled object back.
    /// </summary>
    IBMDSyncAppointmentObj GetApp(string AUID, string ABMDID, int AByKey, int AExpected = 0)
    {
      IBMDSyncAppointmentObj lApp = FPlugin.CreateAppointmentObj();
      lApp.UID = AUID;
      lApp.BMDID = ABMDID;
      Assert.Equal(AExpected, FPlugin.GetAppointment(FUser, lApp, AByKey));
      return lApp;
    }

    /// <summary>
    /// Names one occurrence of a series by its master UID and its scheduled original start;
    /// CalendarItemType 2 is the value the RMO list later reports for a changed occurrence.
    /// </summary>
    IBMDSyncAppointmentObj Occurrence(string AMasterUID, DateTime AOriginalStart)
    {
      IBMDSyncAppointmentObj lApp = FPlugin.CreateAppointmentObj();
      lApp.UID = AMasterUID;
      lApp.CalendarItemType = 2;
      lApp.OriginalStart = AOriginalStart;
      return lApp;
    }

    /// <summary>
    /// Asserts that the add succeeded; the plug-in writes the new UID back into the object, which
    /// the lookup test compares against.
    /// </summary>
    IBMDSyncTaskObj AddTask(string ABMDID, string ASubject, int AStatus)
    {
      IBMDSyncTaskObj lTask = FPlugin.CreateTaskObj();
      lTask.BMDID = ABMDID;
      lTask.Subject = ASubject;
      lTask.Taskstatus = AStatus;
      Assert.Equal(0, FPlugin.AddTask(FUser, lTask));
      return lTask;
    }

    /// <summary>
    /// UpdateFields is set to "0", as in every add and whole-object update here;
    /// ContactUpdate_ChangesOnlyTheListedFields shows the listed form.
    /// </summary>
    IBMDSyncContactObj AddContact(string ABMDID, string AVorname, string ANachname, string AFirma, string ATelefon)
    {
      IBMDSyncContactObj lContact = FPlugin.CreateContactObj();
      lContact.BMDID = ABMDID;
      lContact.UpdateFields = "0";
      lContact.Vorname = AVorname;
      lContact.Nachname = ANachname;
      lContact.Firma = AFirma;
      lContact.Telefonnummer = ATelefon;
      Assert.Equal(0, FPlugin.AddContact(FUser, lContact));
      return lContact;
    }

    IBMDSyncContactObj GetContact(string AUID)
    {
      IBMDSyncContactObj lContact = FPlugin.CreateContactObj();
      lContact.UID = AUID;
      Assert.Equal(0, FPlugin.GetContact(FUser, lContact));
      return lContact;
    }

    /// <summary>
    /// Writes (or overwrites) a file in the scratch directory and returns its full path, used as an
    /// attachment source.
    /// </summary>
    string WriteFile(string AName, string AText)
    {
      string lFile = Path.Combine(FDir, AName);
      File.WriteAllText(lFile, AText);
      return lFile;
    }

    // ---------------------------------------------------------------- general and appointments

    [Fact]
    public void General_VersionInitAndLastErrorAfterAFailedCall()
    {
      // LastError is 0 right after a successful InitPlugin; an empty object looked up with key 1
      // (BMDID, here empty) fails with 214, and both LastError and LastErrorText then hold that
      // failure.
      Assert.Equal(7, FPlugin.Version());
      Assert.Equal(0, FPlugin.LastError());
      Assert.Equal(214, FPlugin.GetAppointment(FUser, FPlugin.CreateAppointmentObj(), 1));
      Assert.Equal(214, FPlugin.LastError());
      Assert.Contains("Cannot find Appointment", FPlugin.LastErrorText());
    }

    [Fact]
    public void GetBMDGUID_DistinctWithinOneClockTick()
    {
      // A thousand calls in a tight loop, many of them within one clock tick, must all give
      // distinct values.
      Assert.Equal(1000, Enumerable.Range(0, 1000).Select(i => TBMDSyncTypes.GetBMDGUID()).Distinct().Count());
    }

    [Fact]
    public void Appointment_AddGetUpdateDelete()
    {
      IBMDSyncAppointmentObj lApp = App("APP-1", "Besprechung", new DateTime(2026, 3, 2, 10, 0, 0));
      lApp.Location = "Raum 1";
      Assert.Equal(0, FPlugin.AddAppointment(FUser, lApp));
      Assert.NotEqual("", lApp.UID);

      IBMDSyncAppointmentObj lGot = GetApp(lApp.UID, "", 0);
      Assert.Equal("APP-1", lGot.BMDID);
      Assert.Equal("Raum 1", lGot.Location);
      // The 60-minute default from App comes back as 3600 seconds.
      Assert.Equal(3600, lGot.Duration);

      lGot.Subject = "Besprechung (verschoben)";
      lGot.StartDate = new DateTime(2026, 3, 3, 14, 0, 0);
      lGot.EndDate = new DateTime(2026, 3, 3, 15, 30, 0);
      // Mode 0 writes subject and both dates.
      Assert.Equal(0, FPlugin.UpdateAppointment(FUser, lGot, 0));
      lGot.BMDID = "APP-1B";
      lGot.Subject = "nicht geschrieben";
      // With mode 1 both BMDID and Subject were changed, yet afterwards only the new BMDID is
      // stored and the subject stays the one from the mode 0 update.
      Assert.Equal(0, FPlugin.UpdateAppointment(FUser, lGot, 1));
      IBMDSyncAppointmentObj lAfter = GetApp(lApp.UID, "", 0);
      Assert.Equal("APP-1B", lAfter.BMDID);
      Assert.Equal("Besprechung (verschoben)", lAfter.Subject);
      Assert.Equal(new DateTime(2026, 3, 3, 14, 0, 0), lAfter.StartDate);

      Assert.Equal(0, FPlugin.DeleteAppointment(FUser, lAfter));
      // After deletion the same UID lookup returns 214.
      GetApp(lApp.UID, "", 0, 214);
    }

    [Fact]
    public void AppointmentList_WalkedWithNextUntilTheEnd()
    {
      FPlugin.AddAppointment(FUser, App("A1", "Maerz 1", new DateTime(2026, 3, 2, 10, 0, 0)));
      FPlugin.AddAppointment(FUser, App("A2", "Maerz 2", new DateTime(2026, 3, 20, 10, 0, 0)));
      FPlugin.AddAppointment(FUser, App("A3", "April", new DateTime(2026, 4, 2, 10, 0, 0)));
      // The range covers only March, so A3 is left out; the limit of 100 is above the two matches.
      Assert.Equal(0, FPlugin.GetAppointmentList(FUser, new DateTime(2026, 3, 1), new DateTime(2026, 3, 31), 100));
      IBMDSyncAppointmentObj lNext = FPlugin.CreateAppointmentObj();
      // Each Next call returns 0 and fills the object while items remain, then 1; the second call
      // gives A2, so the list here runs in start order.
      Assert.Equal(0, FPlugin.GetAppointmentListNext(lNext));
      Assert.Equal(0, FPlugin.GetAppointmentListNext(lNext));
      Assert.Equal("A2", lNext.BMDID);
      Assert.Equal(1, FPlugin.GetAppointmentListNext(lNext));
    }

    [Fact]
    public void CheckAppointmentsWithBMDID_OneFoundNoneOrSeveralStripTheId()
    {
      FPlugin.AddAppointment(FUser, App("ONE", "einmal", new DateTime(2026, 3, 2, 10, 0, 0)));
      FPlugin.AddAppointment(FUser, App("TWO", "doppelt 1", new DateTime(2026, 3, 3, 10, 0, 0)));
      FPlugin.AddAppointment(FUser, App("TWO", "doppelt 2", new DateTime(2026, 3, 4, 10, 0, 0)));
      // 0 only when exactly one appointment carries the BMDID; none gives 181.
      Assert.Equal(0, FPlugin.CheckAppointmentsWithBMDID(FUser, "ONE"));
      Assert.Equal(181, FPlugin.CheckAppointmentsWithBMDID(FUser, "NONE"));
      // Two matches also give 181, and the message counts them.
      Assert.Equal(181, FPlugin.CheckAppointmentsWithBMDID(FUser, "TWO"));
      Assert.StartsWith("2 Appointments found", FPlugin.LastErrorText());
      // The second check of "TWO" finds none, so the failed check with duplicates removed the
      // BMDID from both appointments.
      Assert.Equal(181, FPlugin.CheckAppointmentsWithBMDID(FUser, "TWO"));
      Assert.StartsWith("No Appointment found", FPlugin.LastErrorText());
    }

    [Fact]
    public void RecurringSeries_KeepsPatternAndListsChangedAndDeletedOccurrences()
    {
      // A 30-minute series whose pattern fields are read back from the master below.
      IBMDSyncAppointmentObj lSeries = App("SERIE", "Jour fixe", new DateTime(2026, 3, 2, 9, 0, 0), 30);
      lSeries.CalendarItemType = 3;
      lSeries.RecurrenceType = 1;
      lSeries.RecurrenceInterval = 1;
      lSeries.RecurrenceDaysOfWeek = "3,5";
      lSeries.RecurrenceDuration = 1;
      lSeries.RecurrenceDurationEndDate = new DateTime(2026, 3, 31);
      Assert.Equal(0, FPlugin.AddAppointment(FUser, lSeries));
      IBMDSyncAppointmentObj lMaster = GetApp(lSeries.UID, "", 0);
      // The end date is compared by its date part only.
      Assert.Equal(new object[] { 3, 1, "3,5", 1, new DateTime(2026, 3, 31) },
        new object[] { lMaster.CalendarItemType, lMaster.RecurrenceType, lMaster.RecurrenceDaysOfWeek, lMaster.RecurrenceDuration, lMaster.RecurrenceDurationEndDate.Date });

      IBMDSyncAppointmentObj lChanged = Occurrence(lSeries.UID, new DateTime(2026, 3, 4, 9, 0, 0));
      lChanged.Subject = "Jour fixe (verlegt)";
      lChanged.StartDate = new DateTime(2026, 3, 4, 14, 0, 0);
      lChanged.EndDate = new DateTime(2026, 3, 4, 14, 30, 0);
      // The occurrence keeps its scheduled start as OriginalStart while its actual time moves; the
      // RMO list later reports the scheduled one.
      Assert.Equal(0, FPlugin.UpdateAppointment(FUser, lChanged, 0));
      // A deleted occurrence is addressed the same way, by master UID and original start.
      Assert.Equal(0, FPlugin.DeleteAppointment(FUser, Occurrence(lSeries.UID, new DateTime(2026, 3, 9, 9, 0, 0))));
      // the search for an occurrence goes on past a deleted one, and stops at the series end
      Assert.Equal(0, FPlugin.DeleteAppointment(FUser, Occurrence(lSeries.UID, new DateTime(2026, 3, 11, 9, 0, 0))));
      // An original start after the series end date matches no occurrence and gives 213.
      Assert.Equal(213, FPlugin.DeleteAppointment(FUser, Occurrence(lSeries.UID, new DateTime(2026, 4, 6, 9, 0, 0))));

      // Reading the master fills the list that GetAppointmentRMOListNext walks: first the changed
      // occurrence (RecurrenceModifiedType 0, with its new subject), then the two deleted ones
      // (type 1), then 1 for the end.
      GetApp(lSeries.UID, "", 0);
      IBMDSyncAppointmentObj lRMO = FPlugin.CreateAppointmentObj();
      Assert.Equal(0, FPlugin.GetAppointmentRMOListNext(lRMO));
      Assert.Equal(new object[] { 2, 0, "Jour fixe (verlegt)", new DateTime(2026, 3, 4, 9, 0, 0) },
        new object[] { lRMO.CalendarItemType, lRMO.RecurrenceModifiedType, lRMO.Subject, lRMO.OriginalStart });
      Assert.Equal(0, FPlugin.GetAppointmentRMOListNext(lRMO));
      Assert.Equal(new object[] { 1, new DateTime(2026, 3, 9, 9, 0, 0) }, new object[] { lRMO.RecurrenceModifiedType, lRMO.OriginalStart });
      Assert.Equal(0, FPlugin.GetAppointmentRMOListNext(lRMO));
      Assert.Equal(new object[] { 1, new DateTime(2026, 3, 11, 9, 0, 0) }, new object[] { lRMO.RecurrenceModifiedType, lRMO.OriginalStart });
      Assert.Equal(1, FPlugin.GetAppointmentRMOListNext(lRMO));
    }

    [Fact]
    public void Recurrence_EveryPatternMapsToExchangeAndBack()
    {
      // RecurrenceType, Interval, DaysOfWeek, DayOfMonth, DayOfWeek, DayOfWeekIndex, Month, Duration
      object[][] lCases = {
        new object[] { 0, 2, "", 0, 0, 0, 0, 2 },
        new object[] { 1, 1, "3,5,7", 0, 0, 0, 0, 1 },
        new object[] { 2, 1, "", 15, 0, 0, 0, 0 },
        new object[] { 3, 2, "", 0, 6, 4, 0, 2 },
        new object[] { 4, 1, "", 24, 0, 0, 11, 0 },
        new object[] { 5, 1, "", 0, 2, 1, 4, 1 } };
      // Each case becomes its own series with its own BMDID; both NumberOfOccurrences and EndDate
      // are set every time, but each is checked only when RecurrenceDuration selects it.
      foreach (object[] c in lCases)
      {
        IBMDSyncAppointmentObj lApp = App("REC-" + c[0], "Serie " + c[0], new DateTime(2026, 1, 5, 8, 0, 0));
        lApp.CalendarItemType = 3;
        lApp.RecurrenceType = (int)c[0];
        lApp.RecurrenceInterval = (int)c[1];
        lApp.RecurrenceDaysOfWeek = (string)c[2];
        lApp.RecurrenceDayOfMonth = (int)c[3];
        lApp.RecurrenceDayOfWeek = (int)c[4];
        lApp.RecurrenceDayOfWeekIndex = (int)c[5];
        lApp.RecurrenceMonth = (int)c[6];
        lApp.RecurrenceDuration = (int)c[7];
        lApp.RecurrenceDurationNumberOfOccurrences = 5;
        lApp.RecurrenceDurationEndDate = new DateTime(2027, 12, 31);
        Assert.Equal(0, FPlugin.AddAppointment(FUser, lApp));
        IBMDSyncAppointmentObj lGot = GetApp(lApp.UID, "", 0);
        // yearly patterns carry no interval
        Assert.Equal(c, new object[] { lGot.RecurrenceType, (int)c[0] >= 4 ? c[1] : lGot.RecurrenceInterval, lGot.RecurrenceDaysOfWeek,
          lGot.RecurrenceDayOfMonth, lGot.RecurrenceDayOfWeek, lGot.RecurrenceDayOfWeekIndex, lGot.RecurrenceMonth, lGot.RecurrenceDuration });
        // The series start is taken from the appointment's start, compared by date.
        Assert.Equal(new DateTime(2026, 1, 5), lGot.RecurrenceDurationStartDate.Date);
        // Duration 2 keeps the occurrence count of 5.
        if ((int)c[7] == 2) Assert.Equal(5, lGot.RecurrenceDurationNumberOfOccurrences);
        // Duration 1 keeps the end date.
        if ((int)c[7] == 1) Assert.Equal(new DateTime(2027, 12, 31), lGot.RecurrenceDurationEndDate.Date);
      }
    }

    [Fact]
    public void Lookup_ByUIDOrByBMDIDAsAByKeyAsks()
    {
      IBMDSyncAppointmentObj lApp = App("APP-K", "Schluessel", new DateTime(2026, 3, 2, 10, 0, 0));
      FPlugin.AddAppointment(FUser, lApp);
      // Key 1 finds the appointment by BMDID alone, with an empty UID.
      Assert.Equal(lApp.UID, GetApp("", "APP-K", 1).UID);
      // Key 0 ignores the BMDID, so with no UID it fails with 214.
      GetApp("", "APP-K", 0, 214);
      // a UID whose item carries another BMDID: ktAll finds the item by its BMDID, ktUID binds the UID again
      IBMDSyncAppointmentObj lOther = App("APP-X", "anderer", new DateTime(2026, 3, 5, 10, 0, 0));
      FPlugin.AddAppointment(FUser, lOther);
      // Key 2 with lOther's UID and lApp's BMDID returns lApp, so there the BMDID wins.
      Assert.Equal(lApp.UID, GetApp(lOther.UID, "APP-K", 2).UID);
      // Key 0 with the same pair returns lOther, found by UID.
      Assert.Equal(lOther.UID, GetApp(lOther.UID, "APP-K", 0).UID);
      IBMDSyncTaskObj lTask = AddTask("TASK-K", "Aufgabe", 0);
      IBMDSyncTaskObj lGot = FPlugin.CreateTaskObj();
      lGot.BMDID = "TASK-K";
      // Tasks follow the same keys: key 0 with only a BMDID fails with 305, the task not-found
      // code also seen for an unknown UID.
      Assert.Equal(305, FPlugin.GetTask(FUser, lGot, 0));
      Assert.Equal(0, FPlugin.GetTask(FUser, lGot, 1));
      Assert.Equal(lTask.UID, lGot.UID);
    }

    // ---------------------------------------------------------------- tasks and contacts

    [Fact]
    public void Task_AddGetUpdateToCompleteListCheckDelete()
    {
      IBMDSyncTaskObj lTask = FPlugin.CreateTaskObj();
      lTask.BMDID = "TASK-1";
      lTask.Subject = "Angebot schreiben";
      lTask.Companies = "Muster GmbH";
      lTask.DueDate = new DateTime(2026, 3, 6);
      lTask.Taskstatus = 1;
      lTask.Importance = 2;
      Assert.Equal(0, FPlugin.AddTask(FUser, lTask));
      AddTask("TASK-2", "Rechnung pruefen", 0);

      IBMDSyncTaskObj lGot = FPlugin.CreateTaskObj();
      lGot.UID = lTask.UID;
      Assert.Equal(0, FPlugin.GetTask(FUser, lGot, 0));
      // All six fields set before the add come back unchanged.
      Assert.Equal(new object[] { "TASK-1", "Angebot schreiben", "Muster GmbH", new DateTime(2026, 3, 6), 1, 2 },
        new object[] { lGot.BMDID, lGot.Subject, lGot.Companies, lGot.DueDate, lGot.Taskstatus, lGot.Importance });
      lGot.Taskstatus = 2;
      lGot.CompleteDate = new DateTime(2026, 3, 5);
      // Mode 0 writes the new status and complete date; the complete date is compared by its date
      // part.
      Assert.Equal(0, FPlugin.UpdateTask(FUser, lGot, 0));
      Assert.Equal(0, FPlugin.GetTask(FUser, lGot, 0));
      Assert.Equal(2, lGot.Taskstatus);
      Assert.Equal(new DateTime(2026, 3, 5), lGot.CompleteDate.Date);

      // false lists every task, so both tasks come back and the third Next call returns 1.
      Assert.Equal(0, FPlugin.GetTaskList(FUser, false, 100));
      IBMDSyncTaskObj lNext = FPlugin.CreateTaskObj();
      Assert.Equal(0, FPlugin.GetTaskListNext(lNext));
      Assert.Equal(0, FPlugin.GetTaskListNext(lNext));
      Assert.Equal(1, FPlugin.GetTaskListNext(lNext));

      Assert.Equal(0, FPlugin.CheckTasksWithBMDID(FUser, "TASK-1"));
      Assert.Equal(0, FPlugin.DeleteTask(FUser, lGot));
      // After the delete no task carries the BMDID, so the check gives 181.
      Assert.Equal(181, FPlugin.CheckTasksWithBMDID(FUser, "TASK-1"));
    }

    [Fact]
    public void TaskList_OnlyNotCompleteLeavesCompletedTasksOut()
    {
      AddTask("T-OPEN", "offen", 0);
      AddTask("T-WORK", "in Arbeit", 1);
      AddTask("T-DONE", "erledigt", 2);
      // true leaves out the task with status 2; statuses 0 and 1 stay, in the order they were
      // added.
      Assert.Equal(0, FPlugin.GetTaskList(FUser, true, 100));
      IBMDSyncTaskObj lNext = FPlugin.CreateTaskObj();
      string lFound = "";
      while (FPlugin.GetTaskListNext(lNext) == 0) lFound += lNext.BMDID + ";";
      Assert.Equal("T-OPEN;T-WORK;", lFound);
    }

    [Fact]
    public void Contact_AddGetUpdateListDelete()
    {
      IBMDSyncContactObj lContact = FPlugin.CreateContactObj();
      lContact.BMDID = "KONT-1";
      lContact.UpdateFields = "0";
      lContact.Titel = "Dr.";
      lContact.Vorname = "Max";
      lContact.Nachname = "Mustermann";
      lContact.Email = "max@muster.example";
      lContact.Strasse = "Hauptstr. 1";
      lContact.Plz = "80331";
      lContact.Stadt = "Muenchen";
      lContact.Geburtstag = new DateTime(1970, 5, 17);
      Assert.Equal(0, FPlugin.AddContact(FUser, lContact));
      AddContact("KONT-2", "Erika", "Musterfrau", "", "");

      IBMDSyncContactObj lGot = GetContact(lContact.UID);
      // Three fields are derived: Name_gesamt joins Titel, Vorname and Nachname with spaces,
      // Saveas is "Nachname, Vorname", and Adresse_gesamt is Plz, Stadt and Strasse in that order.
      Assert.Equal(new object[] { "KONT-1", "Dr.", "Max", "Mustermann", "Dr. Max Mustermann", "Mustermann, Max", "max@muster.example", "80331 Muenchen Hauptstr. 1", new DateTime(1970, 5, 17) },
        new object[] { lGot.BMDID, lGot.Titel, lGot.Vorname, lGot.Nachname, lGot.Name_gesamt, lGot.Saveas, lGot.Email, lGot.Adresse_gesamt, lGot.Geburtstag.Date });
      lGot.UpdateFields = "0";
      lGot.Position = "Einkauf";
      // With UpdateFields "0" the whole object is written, so the new Position is stored.
      Assert.Equal(0, FPlugin.UpdateContact(FUser, lGot));
      Assert.Equal("Einkauf", GetContact(lContact.UID).Position);

      Assert.Equal(0, FPlugin.GetContactList(FUser, 100));
      IBMDSyncContactObj lNext = FPlugin.CreateContactObj();
      // Both contacts are listed; the second Next call gives KONT-2, the third returns 1.
      Assert.Equal(0, FPlugin.GetContactListNext(lNext));
      Assert.Equal(0, FPlugin.GetContactListNext(lNext));
      Assert.Equal("KONT-2", lNext.BMDID);
      Assert.Equal(1, FPlugin.GetContactListNext(lNext));

      Assert.Equal(0, FPlugin.DeleteContact(FUser, lGot));
      IBMDSyncContactObj lGone = FPlugin.CreateContactObj();
      lGone.UID = lContact.UID;
      // After deletion the lookup only has to fail; the exact code is not pinned here.
      Assert.NotEqual(0, FPlugin.GetContact(FUser, lGone));
    }

    [Fact]
    public void ContactUpdate_ChangesOnlyTheListedFields()
    {
      IBMDSyncContactObj lContact = AddContact("KONT-U", "Max", "Mustermann", "Muster GmbH", "+49 89 123");
      IBMDSyncContactObj lUpdate = FPlugin.CreateContactObj();
      lUpdate.UID = lContact.UID;
      // Vorname, Firma and Telefonnummer all change in the object, but only Firma and
      // Telefonnummer are stored, so this list of two numbers selects those two; a space after the
      // comma is accepted.
      lUpdate.UpdateFields = "6, 13";
      lUpdate.Vorname = "Moritz";
      lUpdate.Firma = "Muster AG";
      lUpdate.Telefonnummer = "+49 89 999";
      Assert.Equal(0, FPlugin.UpdateContact(FUser, lUpdate));
      IBMDSyncContactObj lGot = GetContact(lContact.UID);
      Assert.Equal(new[] { "Max", "Mustermann", "Muster AG", "+49 89 999" }, new[] { lGot.Vorname, lGot.Nachname, lGot.Firma, lGot.Telefonnummer });
      // An empty list writes nothing yet still returns 0, so Firma keeps its value.
      lUpdate.UpdateFields = "";
      lUpdate.Firma = "leer";
      Assert.Equal(0, FPlugin.UpdateContact(FUser, lUpdate));
      Assert.Equal("Muster AG", GetContact(lContact.UID).Firma);
    }

    [Fact]
    public void ErrorPaths_BeforeInitPluginAndUnknownUID()
    {
      // An instance built without InitPlugin: its LastError is already 100 before any call.
      ITorsaRix lFresh = CreatePlugin();
      string lId = "";
      int lVer = 0;
      Assert.Equal(100, lFresh.LastError());
      Assert.Equal("EWSClient not assigned", lFresh.LastErrorText());
      // Calls from every area, even a list-next call that needs no server, return 100; FUser from
      // the initialised instance is only passed along.
      Assert.Equal(new[] { 100, 100, 100, 100, 100, 100 }, new[] { lFresh.GetAppointment(FUser, lFresh.CreateAppointmentObj(), 0),
        lFresh.GetMail(FUser, lFresh.CreateMailObj()), lFresh.GetContactListNext(lFresh.CreateContactObj()),
        lFresh.SubscribeEvent(FUser, "srv", 80, 2, 1, ref lId), lFresh.GetServerVersions(FUser, ref lVer, ref lId),
        lFresh.CheckUserFolderName(FUser, 0) });
      // Logging also fails on an instance that was never initialised.
      Assert.False(lFresh.WriteToLogFile("x", 0));

      IBMDSyncTaskObj lTask = FPlugin.CreateTaskObj();
      lTask.UID = "AAMkUNBEKANNT";
      // An unknown UID gives 305 for both get and update, and the error text names the UID.
      Assert.Equal(305, FPlugin.GetTask(FUser, lTask, 0));
      Assert.Contains("AAMkUNBEKANNT", FPlugin.LastErrorText());
      Assert.Equal(305, FPlugin.UpdateTask(FUser, lTask, 0));
    }

    // ---------------------------------------------------------------- mails and attachments

    [Fact]
    public void Mail_ListFromDateGetAndReplyFlag()
    {
      ExchangeServer.AddFolder(MAIL, WellKnownFolderName.Inbox, "Kunden");
      // Delivered before the list's start date, so the list below skips it.
      ExchangeServer.DeliverMail(MAIL, "alt@muster.example", MAIL, "", "", "Alt", "Februar", false, new DateTime(2026, 2, 20));
      // DeliverMail returns the new item's ID; the To line with two addresses comes back from the
      // list joined by ';'.
      string lId = ExchangeServer.DeliverMail(MAIL, "max@muster.example", MAIL + ";team@example.com", "chef@example.com", "archiv@example.com",
        "Anfrage", "Bitte um ein Angebot", false, new DateTime(2026, 3, 2, 8, 0, 0));
      // Delivered to the Kunden subfolder, so it is missing from the Inbox list and appears only
      // once FUser.MailFolder names that folder.
      ExchangeServer.DeliverMail(MAIL + "/Kunden", "kunde@firma.example", MAIL, "", "", "Bestellung", "10 Stueck", false, new DateTime(2026, 3, 3));

      Assert.Equal(0, FPlugin.GetMailList(FUser, new DateTime(2026, 3, 1), 100));
      IBMDSyncMailObj lNext = FPlugin.CreateMailObj();
      Assert.Equal(0, FPlugin.GetMailListNext(lNext));
      Assert.Equal(new[] { lId, "max@muster.example", MAIL + ";team@example.com", "chef@example.com", "archiv@example.com", "Anfrage" },
        new[] { lNext.UID, lNext.MailFrom, lNext.MailTo, lNext.CC, lNext.BCC, lNext.Subject });
      // Only one Inbox mail falls on or after the start date.
      Assert.Equal(1, FPlugin.GetMailListNext(lNext));
      // MailFolder switches which folder the next GetMailList reads.
      FUser.MailFolder = "Kunden";
      Assert.Equal(0, FPlugin.GetMailList(FUser, new DateTime(2026, 3, 1), 100));
      Assert.Equal(0, FPlugin.GetMailListNext(lNext));
      Assert.Equal("Bestellung", lNext.Subject);

      IBMDSyncMailObj lMail = FPlugin.CreateMailObj();
      lMail.UID = lId;
      lMail.ReplyFlag = "BEANTWORTET";
      Assert.Equal(0, FPlugin.UpdateMailReplyFlag(FUser, lMail));
      IBMDSyncMailObj lGot = FPlugin.CreateMailObj();
      lGot.UID = lId;
      Assert.Equal(0, FPlugin.GetMail(FUser, lGot));
      // GetMail returns the body and the reply flag written just before.
      Assert.Equal(new[] { "Bitte um ein Angebot", "BEANTWORTET" }, new[] { lGot.MailText, lGot.ReplyFlag });

      lGot.UID = "AAMkUNBEKANNT";
      // An unknown mail UID gives 503, unlike the 305 for tasks.
      Assert.Equal(503, FPlugin.GetMail(FUser, lGot));
    }

    [Fact]
    public void Attachments_ListedAfterGetSavedToFileAndStagedForAnAppointment()
    {
      string lLogo = WriteFile("logo.png", "Logo"), lPrices = WriteFile("preise.txt", "Preise");
      // The HTML body refers to logo.png through a cid link; both files are attached.
      string lId = ExchangeServer.DeliverMail(MAIL, "max@muster.example", MAIL, "", "", "Angebot", "<img src=\"cid:logo.png\"/> anbei",
        true, new DateTime(2026, 3, 2), lLogo, lPrices);
      IBMDSyncMailObj lMail = FPlugin.CreateMailObj();
      lMail.UID = lId;
      lMail.TextAsHTML = true;
      Assert.Equal(0, FPlugin.GetMail(FUser, lMail));
      IBMDSyncAttachmentObj lAtt = FPlugin.CreateAttachmentObj();
      // GetMail fills the attachment list: one entry, the inline logo with a path in the
      // attachment directory, then 1 for the end.
      Assert.Equal(0, FPlugin.GetAttachmentListNext(lAtt));
      Assert.Equal(new object[] { "logo.png", Path.Combine(FDir, "att", "logo.png"), true }, new object[] { lAtt.Name, lAtt.FileName, lAtt.IsInLine });
      Assert.Equal(1, FPlugin.GetAttachmentListNext(lAtt));
      // SaveAttachmentToFile writes preise.txt, with its content, into the attachment directory.
      Assert.Equal(0, FPlugin.SaveAttachmentToFile(FUser, lMail));
      Assert.Equal("Preise", File.ReadAllText(Path.Combine(FDir, "att", "preise.txt")));

      IBMDSyncAttachmentObj lStage = FPlugin.CreateAttachmentObj();
      lStage.IsInLine = true;
      // Staged attachments collect in the plug-in until the next AddAppointment; the object is
      // reused with IsInLine true, and the second argument is true only for the logo.
      foreach (string lFile in new[] { lLogo, WriteFile("plan.txt", "Plan") })
      {
        lStage.Name = Path.GetFileName(lFile);
        lStage.FileName = lFile;
        Assert.Equal(0, FPlugin.AddAttachment(lStage, lFile == lLogo));
      }
      IBMDSyncAppointmentObj lApp = App("APP-ATT", "Messe", new DateTime(2026, 3, 20, 8, 0, 0));
      lApp.TextAsHTML = true;
      lApp.Textdescription = "<p>Plan anbei</p>";
      Assert.Equal(0, FPlugin.AddAppointment(FUser, lApp));
      IBMDSyncAppointmentObj lGot = FPlugin.CreateAppointmentObj();
      lGot.UID = lApp.UID;
      lGot.TextAsHTML = true;
      // Reading the appointment back refills the attachment list, now with both staged files in
      // staging order, although lAtt had reached the end before.
      Assert.Equal(0, FPlugin.GetAppointment(FUser, lGot, 0));
      Assert.True(lGot.HasAttachment);
      string lNames = "";
      while (FPlugin.GetAttachmentListNext(lAtt) == 0) lNames += lAtt.Name + ";";
      Assert.Equal("logo.png;plan.txt;", lNames);
    }

    // ---------------------------------------------------------------- OOF, subscriptions, folders

    [Fact]
    public void OOFSettings_GetReturnsWhatWasSet()
    {
      IBMDSyncOOFObj lSet = FPlugin.CreateOOFObj();
      lSet.IsActive = true;
      lSet.IsScheduled = true;
      lSet.StartDate = new DateTime(2026, 3, 10);
      lSet.EndDate = new DateTime(2026, 3, 20);
      lSet.InternalText = "Ich bin im Urlaub.";
      lSet.IsExternalActive = true;
      lSet.ExternalOnlyKnown = true;
      lSet.ExternalText = "Out of office.";
      // All eight fields set here must come back unchanged from GetOOFSettings.
      Assert.Equal(0, FPlugin.SetOOFSettings(FUser, lSet));
      IBMDSyncOOFObj lGot = FPlugin.CreateOOFObj();
      Assert.Equal(0, FPlugin.GetOOFSettings(FUser, lGot));
      Assert.Equal(new object[] { true, true, lSet.StartDate, lSet.EndDate, lSet.InternalText, true, true, lSet.ExternalText },
        new object[] { lGot.IsActive, lGot.IsScheduled, lGot.StartDate, lGot.EndDate, lGot.InternalText, lGot.IsExternalActive, lGot.ExternalOnlyKnown, lGot.ExternalText });
    }

    [Fact]
    public void SubscribeEvent_ServerRecordsThePushSubscription()
    {
      string lId = "";
      // The subscription ID comes back through the ref argument and must match the one the server
      // recorded.
      Assert.Equal(0, FPlugin.SubscribeEvent(FUser, "events.example.com", 8080, 2, 30, ref lId));
      ExchangeSubscription lSub = ExchangeServer.Subscriptions.Single();
      // The push URL is made of server, port, the third argument and the user's ProfileID
      // ("/2P1.html"); the last argument becomes the frequency of 30, and only NewMail events are
      // asked for.
      Assert.Equal(new object[] { lId, MAIL, "http://events.example.com:8080/2P1.html", 30, EventType.NewMail },
        new object[] { lSub.Id, lSub.Mailbox, lSub.Url, lSub.Frequency, lSub.EventTypes.Single() });
      Assert.Single(lSub.Folders);
    }

    [Fact]
    public void PublicFolder_ListParamsChangeSubjectAndRegistryCache()
    {
      string lFolderId = ExchangeServer.AddPublicFolder("SUPPORT/Eingang");
      // more mails than the server returns in one find request
      for (int i = 0; i < 1000; i++)
        ExchangeServer.DeliverMail("SUPPORT/Eingang", "kunde@firma.example", "support@example.com", "chef@example.com", "", "Alt", "alt", false, new DateTime(2026, 2, 1));
      string lId = ExchangeServer.DeliverMail("SUPPORT/Eingang", "kunde@firma.example", "support@example.com", "chef@example.com", "",
        "Stoerung Drucker", "Der Drucker\r\ndruckt nicht.", false, new DateTime(2026, 3, 5, 10, 0, 0), WriteFile("plan.txt", "Plan"));
      string lList = "", lParams = "";
      // The thousand old mails fall before the start date, so the list holds only the new mail's
      // ID, with no separator.
      Assert.Equal(0, FPlugin.GetMailListFromFolder(FUser, "Eingang", new DateTime(2026, 3, 1), ref lList));
      Assert.Equal(lId, lList);
      // The folder lookup is cached in the current user's registry under "TEST_" plus the folder
      // name in upper case, with the folder ID as value; a missing key makes lKey null and the
      // test throws.
      using (RegistryKey lKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\VALNENEX\\SYNCHRONISATION\\FOLDERCACHE"))
        Assert.Equal(lFolderId, lKey.GetValue("TEST_EINGANG"));

      Assert.Equal(0, FPlugin.GetMailParamFromFolderByID(FUser, "Eingang", lId, ref lParams));
      string[] lLines = lParams.Split(new[] { "\r\n" }, StringSplitOptions.None);
      // Lines are KEY=value joined by CRLF; the date is written as yyyyMMdd_HH:mm:ss, the
      // recipients line joins To and CC, and the short text replaces the CRLF of the body with a
      // space.
      Assert.Equal(new[] { "TPR_TELPROTBETREFF=Stoerung Drucker", "TPR_TELPROTDATUM=20260305_10:00:00", "INS_EMAIL=kunde@firma.example",
        "INS_EMAIL_EMP=support@example.com;chef@example.com", "INS_EMAIL_CC=chef@example.com", "ATTACHMENT_COUNT=1", "ATTACHMENT_NAMES=plan.txt",
        "TPR_TELPROTTEXT_SHORT=Der Drucker druckt nicht." }, lLines.Where(l => !l.StartsWith("TPR_TELPROTTEXT=") && !l.StartsWith("TPR_EMAILLINK=")));
      // The second line, TPR_TELPROTTEXT, holds a file path, and that file contains the body.
      Assert.Contains("Der Drucker", File.ReadAllText(lLines[1].Substring("TPR_TELPROTTEXT=".Length)));

      Assert.Equal(0, FPlugin.ChangeMailSubject(FUser, "Eingang", lId, "[Ticket 4711] Stoerung Drucker"));
      // Substring(14) drops "TPR_EMAILLINK=", which is 14 characters; the link is then used in
      // place of the item ID.
      string lLink = lLines.Single(l => l.StartsWith("TPR_EMAILLINK=")).Substring(14);
      Assert.Equal(0, FPlugin.GetMailParamFromFolderByID(FUser, "Eingang", lLink, ref lParams));
      // The subject changed above is returned, so the link reaches the same mail.
      Assert.StartsWith("TPR_TELPROTBETREFF=[Ticket 4711] Stoerung Drucker\r\n", lParams);
      Assert.EndsWith("TPR_TELPROTTEXT_SHORT=Der Drucker druckt nicht.", lParams);

      Assert.Equal(0, FPlugin.GetMailListFromFolder(FUser, "Eingang", new DateTime(2026, 1, 1), ref lList));
      // From the earlier start date all 1001 IDs come back CRLF-separated, more than one find
      // request returns, so the plug-in must fetch further pages.
      Assert.Equal(1001, lList.Split(new[] { "\r\n" }, StringSplitOptions.None).Length);
      // An unknown folder name gives 577.
      Assert.Equal(577, FPlugin.GetMailListFromFolder(FUser, "Unbekannt", new DateTime(2026, 3, 1), ref lList));
    }

    [Fact]
    public void CheckUserFolderName_FoundPerFolderTypeOrItsErrorCode()
    {
      string[] lNames = { "Privat", "Projekte", "Kunden", "Lieferanten", "Notizen" };
      WellKnownFolderName[] lParents = { WellKnownFolderName.Calendar, WellKnownFolderName.Tasks, WellKnownFolderName.Inbox, WellKnownFolderName.Contacts, WellKnownFolderName.Notes };
      // A hundred other Inbox subfolders exist besides the ones searched for.
      for (int i = 0; i < 100; i++) ExchangeServer.AddFolder(MAIL, WellKnownFolderName.Inbox, "Ordner " + i);
      for (int i = 0; i < 5; i++) ExchangeServer.AddFolder(MAIL, lParents[i], lNames[i]);
      FUser.AppFolder = "Privat"; FUser.TaskFolder = "Projekte"; FUser.MailFolder = "Kunden"; FUser.ContactFolder = "Lieferanten"; FUser.NoteFolder = "Notizen";
      // Index 0 to 4 checks AppFolder, TaskFolder, MailFolder, ContactFolder and NoteFolder, each
      // under its own parent folder.
      Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Enumerable.Range(0, 5).Select(i => FPlugin.CheckUserFolderName(FUser, i)));
      FUser.AppFolder = FUser.TaskFolder = FUser.MailFolder = FUser.ContactFolder = FUser.NoteFolder = "Fehlt";
      // A missing folder gives a code per index; the codes are not in index order.
      Assert.Equal(new[] { 571, 572, 575, 573, 574 }, Enumerable.Range(0, 5).Select(i => FPlugin.CheckUserFolderName(FUser, i)));
    }

    // ---------------------------------------------------------------- versions, Autodiscover, log

    [Fact]
    public void GetServerVersions_RequestVersionAndServerVersionString()
    {
      int lVersionNo = 0;
      string lVersion = "";
      Assert.Equal(0, FPlugin.GetServerVersions(FUser, ref lVersionNo, ref lVersion));
      Assert.Equal(5, lVersionNo);
      // The version string is the server's VersionString followed by the build number in
      // parentheses.
      Assert.Equal(ExchangeServer.VersionString + " (15.01.2507.006)", lVersion);
    }

    [Fact]
    public void DoAutodiscoverService_KnownMailboxGivesUrlAndVersionUnknownGivesError()
    {
      string lAutoUrl = "", lUrl = "", lVersion = "", lResults = "", lInfo = "", lCerts = "", lTrace = "";
      // A known mailbox returns 0 with the autodiscover URL, the server's EWS URL, the build
      // number and the result text.
      Assert.Equal(0, FPlugin.DoAutodiscoverService(FUser, MAIL, false, false, false, ref lAutoUrl, ref lUrl, ref lVersion, ref lResults, ref lInfo, ref lCerts, ref lTrace));
      Assert.Equal(new[] { "https://autodiscover.example.com/autodiscover/autodiscover.svc", ExchangeServer.EwsUrl, "15.01.2507.006", "No Error (0)" },
        new[] { lAutoUrl, lUrl, lVersion, lResults });
      Assert.Contains("UserDisplayName:               Anna Berger", lInfo);
      Assert.Contains("Url: https://mail.example.com/owa/ - Authentication: Basic", lInfo);
      Assert.Contains("Subject: O=Exchange stand-in, CN=mail.example.com", lCerts);
      Assert.Contains("GetUserSettings " + MAIL, lTrace);

      // An unknown mailbox gives 174, clears lUrl and names the mailbox in the error text.
      Assert.Equal(174, FPlugin.DoAutodiscoverService(FUser, "niemand@example.com", false, false, false, ref lAutoUrl, ref lUrl, ref lVersion, ref lResults, ref lInfo, ref lCerts, ref lTrace));
      Assert.Equal("", lUrl);
      Assert.Contains("Invalid user: 'niemand@example.com'", FPlugin.LastErrorText());
    }

    [Fact]
    public void WriteToLogFile_WritesTheLineWithItsMessageType()
    {
      // The second argument is the message type and appears as " S:2 " in the line.
      Assert.True(FPlugin.WriteToLogFile("Ordner fehlt", 2));
      // The last line of the log given to InitPlugin is the one just written.
      string lLine = File.ReadAllLines(Path.Combine(FDir, "torsarix.log")).Last();
      Assert.Contains(" BU:TEST ", lLine);
      Assert.Contains(" S:2 ", lLine);
      Assert.EndsWith("TorsaRix: Ordner fehlt", lLine);
    }
  }
}
