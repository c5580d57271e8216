/*
 * Builds the history page for the current syllabus. Each scale with test records for the current
 * user's instrument becomes a summary row showing last, best and average score, the scale name,
 * and the played count with the last date. A top message names the user, instrument and syllabus.
 * Summaries are computed once in the constructor and not refreshed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using ralnoVel.Core.ViewModels;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Enums;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Services;
using ScaleTrainer.Resources;
using Xamarin.Forms;

namespace ScaleTrainer.ViewModel
{
    public class HistoryViewModel : BaseViewModel
    {
        /// <summary>
        /// One row per scale, computed once from its records in the constructor; the setters only
        /// notify bindings.
        /// </summary>
        public class ScaleSummary : ViewModelBase
        {
            private string _scaleName;
            private float _lastScore;
            private float _bestScore;
            private string _lastPlayed;
            private float _averageScore;
            private List<TestMeRecord> _records;

            public string ScaleName
            {
                get { return _scaleName; }
                set
                {
                    _scaleName = value;
                    RaisePropertyChanged(() => ScaleName);
                }
            }

            public float LastScore
            {
                get { return _lastScore; }
                set
                {
                    _lastScore = value;
                    RaisePropertyChanged(() => LastScore);
                }
            }

            public float BestScore
            {
                get { return _bestScore; }
                set
                {
                    _bestScore = value;
                    RaisePropertyChanged(() => BestScore);
                }
            }

            public string LastPlayed
            {
                get { return _lastPlayed; }
                set
                {
                    _lastPlayed = value;
                    RaisePropertyChanged(() => LastPlayed);
                }
            }

            public float AverageScore
            {
                get { return _averageScore; }
                set
                {
                    _averageScore = value;
                    RaisePropertyChanged(() => AverageScore);
                }
            }

            private IDatabaseService DB { get => DatabaseService.Instance(); }

            /// <summary>
            /// Null or empty records leave every field at its default. The records are expected to
            /// share one scale, because the name is looked up from the first record's ScaleId.
            /// </summary>
            public ScaleSummary(List<TestMeRecord> records)
            {
                _records = records;
                if (_records != null && _records.Count > 0)
                {
                    // Sorting by Date descending puts the newest first, so index 0 gives the last
                    // score; sorting by score descending likewise puts the best at index 0.
                    var timerOrdered = _records.OrderByDescending(r => r.Date).ToList();
                    if (timerOrdered != null)
                    {
                        LastScore = timerOrdered[0].ScoreTotal;
                    }

                    var scoreOrdered = _records.OrderByDescending(r => r.ScoreTotal).ToList();
                    if (scoreOrdered != null)
                    {
                        BestScore = scoreOrdered[0].ScoreTotal;
                    }

                    if (_records.Count > 0)
                    {
                        float total = 0;
                        foreach (var t in _records)
                        {
                            total += t.ScoreTotal;
                        }
                        // Plain mean: scores 60, 80 and 100 sum to 240, and 240 / 3 gives 80.
                        AverageScore = total / _records.Count;
                    }

                    var ss = DB.GetScale(DB.GetCurrentSyllabus().Id, _records[0].ScaleId);
                    if (ss != null)
                    {
                        ScaleName = ss.Summary;
                    }

                    string dateString = "-";
                    if (timerOrdered != null && timerOrdered.Count > 0)
                    {
                        // Date holds ticks, so new DateTime(long) rebuilds the moment, and "d"
                        // formats it as the current culture's short date.
                        DateTime dt = new DateTime(timerOrdered[0].Date);
                        dateString = dt.ToString("d");
                    }

                    // Fills the localised summary with the record count and that date, or "-" when
                    // no date is available.
                    LastPlayed = string.Format(Strings.HistorySummary, records.Count, dateString);
                }
            }
        }

        public override string PageName()
        {
            return FirebaseConstants.HistoryPage;
        }

        private ObservableCollection<ScaleSummary> _summaries;
        private string _topMessage;

        public ObservableCollection<ScaleSummary> Summaries
        {
            get { return _summaries; }
            set
            {
                _summaries = value;
                RaisePropertyChanged(() => Summaries);
            }
        }

        /// <summary>
        /// Empty when ads are hidden; otherwise Device.OnPlatform picks the iOS or Android banner
        /// id, with null as its third choice.
        /// </summary>
        public string BannerUnitId
        {
            get
            {
                if (!ShowAds)
                {
                    return "";
                }
                return Device.OnPlatform(AdConfig.HistoryBannerIdIOS, AdConfig.HistoryBannerIdDroid, null);
            }
        }

        public string TopMessage
        {
            get { return _topMessage; }
            set
            {
                _topMessage = value;
                RaisePropertyChanged(() => TopMessage);
            }
        }

        private IDatabaseService DB { get => DatabaseService.Instance(); }

        /// <summary>
        /// Summaries stays null when there are no test records, syllabus or user. Records are
        /// filtered by scale id and the user's instrument, newest first, and scales without any are
        /// left out.
        /// </summary>
        public HistoryViewModel(bool designMode) : base(designMode)
        {
            var tests = DB.GetTestRecords();
            if (tests != null)
            {
                var syllabus = DB.GetCurrentSyllabus();
                var usr = DB.GetCurrentUser();
                if (syllabus != null && usr != null)
                {
                    Summaries = new ObservableCollection<ScaleSummary>();
                    foreach (var s in syllabus.Scales)
                    {
                        List<TestMeRecord> records = tests.Where(t => t.ScaleId == s.Id && t.InstrumentId == usr.Instrument).OrderByDescending(t => t.Date).ToList();
                        if (records != null && records.Count > 0)
                        {
                            Summaries.Add(new ScaleSummary(records));
                        }
                    }
                    // The user and syllabus are read again from the database here rather than
                    // reusing usr and syllabus.
                    TopMessage = string.Format(Strings.HistoryMessage,
                        DB.GetCurrentUser().Username,
                        ((InstrumentEnum)DB.GetCurrentUser().Instrument).ToShortName(),
                        DB.GetCurrentSyllabus().Name);
                }
            }
        }
    }
}
