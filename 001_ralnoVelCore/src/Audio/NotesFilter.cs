using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ralnoVel.Core.Extensions;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using Xamarin.Forms;

namespace ralnoVel.Core.Audio;

/// <summary>
/// Turns raw per-buffer pitch readings into digests (runs of the same note): volume gate, window
/// noise filter, run grouping, merging and untuned dropping.
/// </summary>
public class NotesFilter
{
    private readonly ObservableCollectionFast<Digest> _digestList;
    private readonly List<DetectedNote> _pitches = new List<DetectedNote>();
    private readonly float _ticksPerSecond;
    private readonly bool _updateLive;
    private float[] _targetNoteTimings;

    /// <summary>
    /// -1 disables the volume gate, NoiseFilter and untuned dropping.
    /// </summary>
    public double MinimumVolume { get; set; } = -1;
    public int NoiseFilter { get; set; } = -1;
    public float DropUntunedPc { get; set; } = -1;

    public EventHandler DigestsUpdated;
    private int _minNoise;

    public int MinNoise
    {
        get { return _minNoise; }
        set { _minNoise = value; }
    }

    /// <summary>
    /// Live filtering works in steps of this many readings; e.g. 40 readings/s with divider 4 gives
    /// 10. Fewer readings a second than the divider still give steps of one.
    /// </summary>
    public int DigestRefreshTicks => Math.Max(1, (int) _ticksPerSecond / TicksDivider);

    private int _updatePitchesLiveIndex = -1;
    private readonly float[] _actualNoteTimings = new float[(int) XEnum.LENGTH];

    private int _targetTempo = -1;

    private int _ticksDivider = 4;

    public int TicksDivider
    {
        get => _ticksDivider;
        set => _ticksDivider = value;
    }

    private ObservableCollectionFast<Digest> _digests;
    private float _digestTicksPerSecond;
    public ObservableCollectionFast<Digest> Digests
    {
        get => _digests;
        set => _digests = value;
    }

    public float DigestTicksPerSecond
    {
        get => _digestTicksPerSecond;
        set => _digestTicksPerSecond = value;
    }

    /// <summary>
    /// Digest ticks per beat, e.g. 40 ticks/s at 120 bpm gives 20; TempoBpm 0 makes this divide by
    /// zero.
    /// </summary>
    float TicksPerBeat => DigestTicksPerSecond / (TempoBpm / 60f);
    private int _tempBpm;

    public int TempoBpm
    {
        get => _tempBpm;
        set
        {
            if (value == _tempBpm)
            {
                return;
            }

            _tempBpm = value;
        }
    }

    public ObservableCollection<DetectedNote> FilteredNotes;

    /// <summary>
    /// The digest list is shared with the caller and updated in place under a lock on it.
    /// </summary>
    public NotesFilter(float ticksPerSecond, ref ObservableCollectionFast<Digest> digestListList, bool updateLive)
    {
        _ticksPerSecond = ticksPerSecond;
        _digestList = digestListList;
        _updateLive = updateLive;
        Digests = new ObservableCollectionFast<Digest>();
    }

    public void AddNotes(List<DetectedNote> notes)
    {
        _pitches.AddRange(notes);
        if (_updateLive)
        {
            Filter();
        }
    }

    public void FilterAll()
    {
        Filter(false);
    }

    public void Reset()
    {
        _pitches.Clear();
        _updatePitchesLiveIndex = -1;
    }

    private void Filter()
    {
        Filter(_updateLive);
    }

    /// <summary>
    /// Full mode refilters everything; live mode only handles complete blocks of DigestRefreshTicks
    /// readings past the last processed index.
    /// </summary>
    private void Filter(bool updatingOnlyLive)
    {
        if (_pitches == null || _pitches.Count == 0)
        {
            return;
        }

        int index = -1;
        int count = -1;
        if (FilteredNotes == null)
        {
            FilteredNotes = new ObservableCollection<DetectedNote>();
        }

        if (!updatingOnlyLive)
        {
            index = 0;
            // Count leaves out the final reading.
            count = _pitches.Count - 1;
            FilteredNotes.Clear();
        }
        else
        {
            if (_updatePitchesLiveIndex == -1)
            {
                FilteredNotes.Clear();
            }

            // Rounds down to a multiple of the block size, e.g. 37 readings with block 10 gives
            // 30.
            int number = (_pitches.Count - 1) / DigestRefreshTicks * DigestRefreshTicks;
            if (_updatePitchesLiveIndex < 0)
            {
                index = 0;
            }
            else
            {
                index = _updatePitchesLiveIndex;
            }

            count = number - index;
            // Less than one full block since the last pass means nothing is done yet.
            if (count < DigestRefreshTicks)
            {
                return;
            }
        }

        // A negative MinimumVolume keeps every reading.
        for (int l = index; l < index + count; l++)
        {
            if (MinimumVolume < 0 || _pitches[l].Volume != null && _pitches[l].Volume > MinimumVolume)
            {
                FilteredNotes.Add(_pitches[l]);
            }
            else
            {
                // Quiet readings become empty notes so positions stay aligned with the reading
                // index.
                FilteredNotes.Add(new DetectedNote());
            }
        }

        if (NoiseFilter > 0)
        {
            // First pass over whole windows of NoiseFilter readings; the second pass is shifted by
            // half a window so noise straddling a window edge is also caught.
            for (
                int l = updatingOnlyLive && index > NoiseFilter ? index - NoiseFilter : 0;
                l < FilteredNotes.Count - NoiseFilter;
                l += NoiseFilter)
            {
                FilterList(FilteredNotes, l, NoiseFilter);
            }

            for (
                int l = updatingOnlyLive && index > NoiseFilter ? index + NoiseFilter / 2 : NoiseFilter / 2;
                l < FilteredNotes.Count - NoiseFilter - 1;
                l += NoiseFilter)
            {
                FilterList(FilteredNotes, l, NoiseFilter);
            }
        }

        lock (_digestList)
        {
            ObservableCollectionFast<Digest> options = new ObservableCollectionFast<Digest>();
            Digest last = null;
            if (updatingOnlyLive)
            {
                last = _digestList.LastOrDefault();
                options.AddRange(_digestList);
            }

            // Live mode restarts grouping at the last digest's start, which is recounted from
            // there.
            int startIndex = last?.Index ?? 0;
            if (last == null)
            {
                Digest tmp = new Digest { Note = FilteredNotes[0], Index = 0 };
                options.Add(tmp);
            }
            else
            {
                last.DigestCount = 0;
                last.ClosenessList.Clear();
            }

            for (int l = startIndex; l < FilteredNotes.Count; l++)
            {
                Digest d = options[options.Count - 1];
                if (d.MatchesNote(FilteredNotes[l]))
                {
                    d.DigestCount++;
                    d.ClosenessList.Add(FilteredNotes[l].Closeness);
                }
                else
                {
                    Digest tmp = new Digest { Note = FilteredNotes[l], Index = l, DigestCount = 1 };
                    tmp.ClosenessList.Add(FilteredNotes[l].Closeness);
                    options.Add(tmp);
                }
            }

            // Runs no longer than half the noise window are dropped; with NoiseFilter -1 this
            // keeps everything with a positive count.
            for (int l = options.Count - 1; l >= 0; l--)
            {
                if (options[l].DigestCount > NoiseFilter / 2)
                {
                    continue;
                }

                options.RemoveAt(l);
            }

            for (int l = options.Count - 1; l > 0; l--)
            {
                Digest d1 = options[l];
                Digest d2 = options[l - 1];
                if (d1.Note.NoteValue == d2.Note.NoteValue && d1.Note.Octave == d2.Note.Octave && IsInTune(d1) &&
                    IsInTune(d2))
                {
                    // Two in-tune runs of the same note separated by dropped runs join into one,
                    // covering the gap: from index 10 to a run at 18 of length 4 gives 12.
                    int missedTicks = d1.Index - d2.Index + d1.DigestCount;
                    d2.DigestCount = missedTicks;
                    options.Remove(d1);
                }
            }

            // Saved before the digest list is replaced, so the next live pass starts after this
            // block.
            _updatePitchesLiveIndex = index + count;
            foreach (Digest d in options)
            {
                d.FinaliseCloseness();
            }

            // Stops at l > 0, so the first digest is never dropped as untuned.
            for (int l = options.Count - 1; l > 0; l--)
            {
                if (DropUntunedPc > 0 && !IsInTune(options[l]))
                {

                    DependencyService.Get<IPlatformDebug>().Error("DROPPED Untuned " + options[l].Note.NoteValue);
                    options.RemoveAt(l);
                }
            }

            _digestList.Clear();
            _digestList.AddRange(options);
        }

        var args = new DigestEventArgs();
        DigestsUpdated?.Invoke(_digestList, args);
    }

    private bool IsInTune(Digest tmp)
    {
        // In tune means average closeness within DropUntunedPc of 100, e.g. 5 allows 95 to 105.
        if (tmp.AvgCloseness < 100f - DropUntunedPc || tmp.AvgCloseness > 100f + DropUntunedPc)
        {
            return false;
        }

        return true;
    }

    public class DigestEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Inside one window, notes seen in no more than a third of its readings are replaced by the
    /// strictly most frequent note, or by an empty note if none.
    /// </summary>
    private void FilterList(ObservableCollection<DetectedNote> fillList, int startIndex, int count)
    {
        List<XX> counts = new List<XX>();
        for (int i = 0; i < count; i++)
        {
            XX x = counts.FirstOrDefault(x => CheckNoteAndOctaveMatches(x, fillList[startIndex + i]));
            if (x != null)
            {
                x.Count++;
            }
            else
            {
                counts.Add(new XX() { Note = fillList[startIndex + i], Count = 1 });
            }
        }

        // Descending order, so ordered[0] is the most common note.
        List<XX> ordered = counts.OrderByDescending(x => x.Count).ToList();
        int minForFail = count / 3;

        if (ordered != null)
        {
            DetectedNote possibleValue = null;
            if (ordered?.Count >= 2 && ordered[0].Count > ordered[1].Count)
            {
                if (ordered[0].Note.NoteValue != null)
                {
                    possibleValue = ordered[0].Note;
                }
            }

            foreach (XX o in ordered)
            {
                if (o.Count <= minForFail)
                {
                    for (int j = 0; j < count; j++)
                    {
                        if (fillList[j + startIndex].NoteValue == o.Note.NoteValue &&
                            fillList[j + startIndex].Octave == o.Note.Octave)
                        {
                            fillList[j + startIndex] = possibleValue == null ? new DetectedNote() : possibleValue;
                        }
                    }
                }
            }
        }
    }

    private bool CheckNoteAndOctaveMatches(XX n1, DetectedNote n2)
    {
        if (n1 == null || n2 == null)
        {
            return false;
        }

        return n1.Note.NoteValue == n2.NoteValue && n1.Note.Octave == n2.Octave;
    }

    /// <summary>
    /// Picks a length for one digest by comparing its tick count, plus half of each neighbouring
    /// gap, against the tempo-based lengths.
    /// </summary>
    private void TryFindNextNote(int digestIndex)
    {
        Digest d = Digests[digestIndex];

        CreateTargetTimings();

        Digest prev = digestIndex > 0 ? Digests[digestIndex - 1] : null;
        Digest next = Digests.Count > digestIndex + 1 ? Digests[digestIndex + 1] : null;

        int startIndex = prev?.Index + prev?.DigestCount ?? 0;
        int stopIndex = next?.Index ?? d.Index + d.DigestCount;

        int missedFromPrev = d.Index - startIndex;
        int missedFromNext = stopIndex - (d.Index + d.DigestCount);

        // Gaps under three quarters of a demisemiquaver are treated as no gap.
        if (missedFromPrev < _targetNoteTimings[(int) XEnum.DemiSemiQuaver] * 0.75)
        {
            missedFromPrev = 0;
        }

        if (missedFromNext < _targetNoteTimings[(int) XEnum.DemiSemiQuaver] * 0.75)
        {
            missedFromNext = 0;
        }

        int actualLength = d.DigestCount + missedFromPrev / 2 + missedFromNext / 2;
        for (int i = 0; i < (int) XEnum.LENGTH; i++)
        {
            _actualNoteTimings[i] = actualLength / _targetNoteTimings[i];
        }

        // Tried longest first; the first length at least 0.75 of its target whose ratio fits
        // within the neighbour span wins.
        for (int i = 0; i < (int) XEnum.LENGTH; i++)
        {
            if (_actualNoteTimings[i] < 0.75f)
            {
                continue;
            }

            if (stopIndex - startIndex > _actualNoteTimings[i])
            {
                XEnum length = (XEnum) i;
                Digests[digestIndex].Note.Length = ToLength(length);
                Digests[digestIndex].Note.IsDotted = IsDotted(length);
                return;
            }
        }
    }


    private void CreateTargetTimings()
    {
        if (_targetNoteTimings == null)
        {
            _targetNoteTimings = new float[(int) XEnum.LENGTH];
        }

        // Only recomputed when tempo changes, but _targetTempo is never updated, so this runs
        // every call.
        if (_targetTempo != TempoBpm)
        {
            _targetNoteTimings[(int) XEnum.SemiBreveDot] = TicksPerBeat * 6;
            _targetNoteTimings[(int) XEnum.SemiBreve] = TicksPerBeat * 4;
            _targetNoteTimings[(int) XEnum.MinimDot] = TicksPerBeat * 2 * 1.5f;
            _targetNoteTimings[(int) XEnum.Minim] = TicksPerBeat * 2;
            _targetNoteTimings[(int) XEnum.CrotchetDot] = TicksPerBeat * 1.5f;
            _targetNoteTimings[(int) XEnum.Crotchet] = TicksPerBeat;

            // Quarter 20 ticks: quaver 10, dotted quaver 15, demisemiquaver 2.5.
            _targetNoteTimings[(int) XEnum.QuaverDot] = TicksPerBeat / 2 * 1.5f;
            _targetNoteTimings[(int) XEnum.Quaver] = TicksPerBeat / 2;
            _targetNoteTimings[(int) XEnum.SemiQuaverDot] = TicksPerBeat / 4 * 1.5f;
            _targetNoteTimings[(int) XEnum.SemiQuaver] = TicksPerBeat /  4;
            _targetNoteTimings[(int) XEnum.DemiSemiQuaverDot] = TicksPerBeat / 8 * 1.5f;
            _targetNoteTimings[(int) XEnum.DemiSemiQuaver] = TicksPerBeat  / 8;
        }
    }

    public void UpdateNotesFromDigests(ObservableCollectionFast<MusicNote> notes)
    {
        if (Digests.Count == 0)
        {
            return;
        }

        int min = int.MaxValue;
        int max = int.MinValue;

        List<int> distances = new List<int>();
        // The distance figures gathered here are not used by the rest of the method.
        for (int i = 1; i < Digests.Count - 1; i++)
        {
            int dist = Digests[i].MiddleTick - Digests[i - 1].MiddleTick;
            if (dist < min)
            {
                min = dist;
            }

            if (dist > max)
            {
                max = dist;
            }

            distances.Add(dist);
        }

        for (int i = 0; i < Digests.Count; i++)
        {
            TryFindNextNote(i);
        }

        notes.Clear();
        for (int i = 0; i < Digests.Count; i++)
        {
            notes.Add(Digests[i].Note);
        }
    }


    private bool IsDotted(XEnum l) =>
        l switch
        {
            XEnum.SemiBreveDot => true,
            XEnum.MinimDot => true,
            XEnum.CrotchetDot => true,
            XEnum.QuaverDot => true,
            XEnum.SemiQuaverDot => true,
            XEnum.DemiSemiQuaverDot => true,
            _ => false
        };

    private Length? ToLength(XEnum l) =>
        l switch
        {
            XEnum.SemiBreveDot => Length.Semibreve,
            XEnum.SemiBreve => Length.Semibreve,
            XEnum.MinimDot => Length.Minim,
            XEnum.Minim => Length.Minim,
            XEnum.CrotchetDot => Length.Crotchet,
            XEnum.Crotchet => Length.Crotchet,
            XEnum.Quaver => Length.Quaver,
            XEnum.QuaverDot => Length.Quaver,
            XEnum.SemiQuaverDot => Length.SemiQuaver,
            XEnum.SemiQuaver => Length.SemiQuaver,
            XEnum.DemiSemiQuaverDot => Length.DemiSemiQuaver,
            XEnum.DemiSemiQuaver => Length.DemiSemiQuaver,
            _ => null
        };

    /// <summary>
    /// Ordered longest first for the search in TryFindNextNote; LENGTH is the count.
    /// </summary>
    private enum XEnum
    {
        SemiBreveDot,
        SemiBreve,
        MinimDot,
        Minim,
        CrotchetDot,
        Crotchet,
        QuaverDot,
        Quaver,
        SemiQuaverDot,
        SemiQuaver,
        DemiSemiQuaverDot,
        DemiSemiQuaver,
        LENGTH
    }

    private class XX
    {
        public DetectedNote Note { get; set; }
        public int Count { get; set; }
    }
}
