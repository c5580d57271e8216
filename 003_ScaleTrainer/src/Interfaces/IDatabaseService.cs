/*
 * Data store contract that extends IDatabaseServiceBase. It covers users and their preferences,
 * per-user scale updates, instruments, settings, syllabuses and their scales, test records, quick
 * start, training plans, pending notifications and stored scale factors. ScaleTextColorConverter
 * resolves it through the DependencyService and reads GetSyllabusScales.
 */
using System;
using System.Collections.Generic;
using ralnoVel.Core.Interfaces;
using ScaleTrainer.Database;

namespace ScaleTrainer.Interfaces
{
    public interface IDatabaseService: IDatabaseServiceBase
    {
        int GetCurrentUserId();

        UserPrefs GetCurrentUser();
        void SetCurrentUser(UserPrefs up);

        /// <summary>
        /// Scale factors are keyed by two flags, orientation and learn page, which allows four
        /// stored values.
        /// </summary>
        void SetScaleFactor(bool portrait, bool learnPage, float value);

        float GetScaleFactor(bool portrait, bool learnPage);

        void AddNewUser(UserPrefs up);
        void UpdateUser(UserPrefs up);
        void DeleteUser(int userId);
        List<UserPrefs> GetAllUsers();

        void AddScaleUpdate(ScaleUpdate su);
        void ReplaceScaleUpdate(ScaleUpdate su);
        void RemoveScaleUpdate(ScaleUpdate su);
        /// <summary>
        /// Looks up a single update by its user, scale and instrument ids.
        /// </summary>
        ScaleUpdate GetScaleUpdate(int userId, int scaleId, int instrumentId);
        List<Instrument> GetAllInstruments();
        Instrument InstrumentById(int id);

        ScaleSettings GetSettings();
        void UpdateSettings(ScaleSettings s);

        /// <summary>
        /// Both of these take an id and return a Syllabus; the contract does not say how they
        /// differ.
        /// </summary>
        Syllabus SyllabusById(int id);
        Syllabus GetSyllabusById(int id);
        int AddNewSyllabus(Syllabus s);
        void UpdateSyllabus(Syllabus s);
        List<Syllabus> GetAllSyllabus();

        /// <summary>
        /// Takes no syllabus id; the color converter matches scale types and tonics against this
        /// list.
        /// </summary>
        List<SyllabusScale> GetSyllabusScales();
        int AddNewScale(int sylId, SyllabusScale s);

        Syllabus GetSyllabusByName(string n);

        void DeleteSyllabus(int id);
        void RemoveScale(int sylId, SyllabusScale s);
        void UpdateScale(SyllabusScale s);
        Syllabus GetCurrentSyllabus();
        List<TestMeRecord> GetTestRecords();
        SyllabusScale GetScale(int syllabusId, int scaleId);
        void InsertQuickStartRecord(QuickStartRecord r);
        QuickStartRecord GetQuickStartRecord();
        void InsertTestingPlanRecord(TrainingPlanRecord r);
        List<TrainingPlanRecord> GetTestingPlanRecords();
        /// <summary>
        /// Returns a DateTime, not a TrainingPlanRecord.
        /// </summary>
        DateTime GetNextPlanRecord();
        void DeletePlanRecord(int id);
        void UpdatePlanRecord(TrainingPlanRecord r);
        void AddPendingNotification(PendingNotification r);
        List<PendingNotification> GetPendingNotificationsForUser(int userID);
        void DeletePendingNotification(PendingNotification r);
        void AddTestRecord(TestMeRecord testRecord);
        void AddUserInstrumentPrefs(UserInstrumentPrefs up);
        void UpdateUserInstrumentPrefs(UserInstrumentPrefs up);
        void DeleteUserInstrumentPrefs(UserInstrumentPrefs up);

        /// <summary>
        /// Two overloads: one looks up a single entry by user, instrument and scale, and the other
        /// returns all entries for a user.
        /// </summary>
        UserInstrumentPrefs GetUserInstrumentPrefs(int userId, int instrumentId, int scaleId);
        List<UserInstrumentPrefs> GetUserInstrumentPrefs(int userId);
    }
}
