/*
 * Turns a stream of per-reading pitch detections into note runs (digests) and then into timed
 * music notes. AddNotes collects readings. Filter gates them by volume, smooths out brief stray
 * notes in fixed windows, groups equal consecutive readings into digests, drops short runs, merges
 * repeated in-tune runs and optionally drops untuned ones. It then refills the list shared through
 * the constructor, under a lock, and raises DigestsUpdated. Live mode filters only new whole
 * blocks and reopens the last digest, while FilterAll rebuilds from the start.
 * UpdateNotesFromDigests works separately on the Digests property, giving each digest a note
 * length from TempoBpm.
 */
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

public class NotesFilter
{
    /// <summary>
    /// The caller's collection, shared by reference; Filter locks it and replaces its contents in
    /// place rather than assigning a new list.
    /// </summary>
    private readonly ObservableCollectionFast<Digest> _digestList;
    /// <summary>
    /// Every reading added since the last Reset; FilteredNotes keeps the same positions, so digest
    /// indices refer to both.
    /// </summary>
    private readonly List<DetectedNote> _pitches = new List<DetectedNote>();
    private readonly float _ticksPerSecond;
    private readonly bool _updateLive;
    private float[] _targetNoteTimings;

    /// <summary>
    /// Readings at or below this volume, or with no volume, become empty notes; a negative value
    /// turns the gate off.
    /// </summary>
    public double MinimumVolume { get; set; } = -1;
    /// <summary>
    /// Smoothing window size in readings; 0 or less turns smoothing off. Half of it, rounded toward
    /// zero, is also the longest run Filter discards, so at -1 no run is dropped.
    /// </summary>
    public int NoiseFilter { get; set; } = -1;
    /// <summary>
    /// Allowed distance of average closeness from 100, in percent. Above 0 it also drops untuned
    /// digests. At -1 no digest counts as in tune, so same-note runs are never merged.
    /// </summary>
    public float DropUntunedPc { get; set; } = -1;

    /// <summary>
    /// Raised after each rebuild, with the shared digest list as sender.
    /// </summary>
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

    /// <summary>
    /// Position in _pitches where the next live pass starts; -1 means nothing has been filtered
    /// since construction or Reset.
    /// </summary>
    private int _updatePitchesLiveIndex = -1;
    /// <summary>
    /// Scratch space reused by TryFindNextNote, holding one duration ratio per NoteLength.
    /// </summary>
    private readonly float[] _actualNoteTimings = new float[(int) NoteLength.LENGTH];

    /// <summary>
    /// Tempo the cached target timings are checked against; CreateTargetTimings rebuilds them
    /// whenever TempoBpm differs.
    /// </summary>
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
    /// Ticks per beat, e.g. 40 ticks/s at 120 bpm gives 40 / 2 = 20.
    /// </summary>
    float TicksPerBeat => DigestTicksPerSecond / (TempoBpm / 60f);
    private int _tempoBpm;

    public int TempoBpm
    {
        get => _tempoBpm;
        set
        {
            if (value == _tempoBpm)
            {
                return;
            }

            _tempoBpm = value;
        }
    }

    /// <summary>
    /// Per-reading notes after the volume gate and smoothing, created on the first Filter;
    /// positions match _pitches.
    /// </summary>
    public ObservableCollection<DetectedNote> FilteredNotes;

    /// <summary>
    /// Digests starts empty and is a separate collection from digestList unless a caller assigns
    /// it.
    /// </summary>
    public NotesFilter(float ticksPerSecond, ref ObservableCollectionFast<Digest> digestList, bool updateLive)
    {
        _ticksPerSecond = ticksPerSecond;
        _digestList = digestList;
        _updateLive = updateLive;
        Digests = new ObservableCollectionFast<Digest>();
    }

    /// <summary>
    /// In live mode every call runs a partial filter straight away; otherwise readings wait for
    /// FilterAll.
    /// </summary>
    public void AddNotes(List<DetectedNote> notes)
    {
        _pitches.AddRange(notes);
        if (_updateLive)
        {
            Filter();
        }
    }

    /// <summary>
    /// Reprocesses readings from the start and rebuilds the digest list without reusing earlier
    /// digests, whatever the live setting.
    /// </summary>
    public void FilterAll()
    {
        Filter(false);
    }

    /// <summary>
    /// Clears the readings and live position but not FilteredNotes; the next live pass clears it
    /// because the position is back at -1.
    /// </summary>
    public void Reset()
    {
        _pitches.Clear();
        _updatePitchesLiveIndex = -1;
    }

    private void Filter()
    {
        Filter(_updateLive);
    }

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

        // Full pass: covers readings 0 to Count - 2 and rebuilds FilteredNotes from scratch.
        if (!updatingOnlyLive)
        {
            index = 0;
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
            int wholeBlocksEnd = (_pitches.Count - 1) / DigestRefreshTicks * DigestRefreshTicks;
            if (_updatePitchesLiveIndex < 0)
            {
                index = 0;
            }
            else
            {
                index = _updatePitchesLiveIndex;
            }

            // Example: block 10, 37 readings, previous end 20 gives count 10, so readings 20 to 29
            // are processed. At previous end 30 the count is 0 and the pass waits for more
            // readings.
            count = wholeBlocksEnd - index;
            if (count < DigestRefreshTicks)
            {
                return;
            }
        }

        // A negative MinimumVolume keeps every reading.
        for (int l = index; l < index + count; l++)
        {
            // Replacing rather than skipping keeps FilteredNotes aligned with _pitches.
            if (MinimumVolume < 0 || _pitches[l].Volume != null && _pitches[l].Volume > MinimumVolume)
            {
                FilteredNotes.Add(_pitches[l]);
            }
            else
            {
                FilteredNotes.Add(new DetectedNote());
            }
        }

        // Two passes over fixed windows; the second is shifted by half a window, so a stray note
        // split by a first-pass boundary is still caught. With NoiseFilter 6 a full pass smooths
        // 0–5, 6–11, … and then 3–8, 9–14, …. A live pass begins its first set one window before
        // the new readings, so the join is smoothed again.
        if (NoiseFilter > 0)
        {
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

        // The whole rebuild of the shared list happens under a lock on it.
        lock (_digestList)
        {
            ObservableCollectionFast<Digest> digests = new ObservableCollectionFast<Digest>();
            Digest last = null;
            // Live passes keep the earlier digests and reopen the last one, recounting it from its
            // Index, since newly added readings may extend it.
            if (updatingOnlyLive)
            {
                last = _digestList.LastOrDefault();
                digests.AddRange(_digestList);
            }

            int startIndex = last?.Index ?? 0;
            if (last == null)
            {
                digests.Add(new Digest { Note = FilteredNotes[0], Index = 0 });
            }
            else
            {
                last.DigestCount = 0;
                last.ClosenessList.Clear();
            }

            // Run-length grouping: where MatchesNote pairs equal notes, readings A A A B B give A
            // (Index 0, count 3) and B (Index 3, count 2).
            for (int l = startIndex; l < FilteredNotes.Count; l++)
            {
                Digest d = digests[digests.Count - 1];
                if (d.MatchesNote(FilteredNotes[l]))
                {
                    d.DigestCount++;
                    d.ClosenessList.Add(FilteredNotes[l].Closeness);
                }
                else
                {
                    Digest digest = new Digest { Note = FilteredNotes[l], Index = l, DigestCount = 1 };
                    digest.ClosenessList.Add(FilteredNotes[l].Closeness);
                    digests.Add(digest);
                }
            }

            // Drops runs no longer than half the noise window, e.g. runs of 3 or fewer when
            // NoiseFilter is 6.
            for (int l = digests.Count - 1; l >= 0; l--)
            {
                if (digests[l].DigestCount > NoiseFilter / 2)
                {
                    continue;
                }

                digests.RemoveAt(l);
            }

            // Walking backwards lets a chain of equal runs fold into the earliest. Example: d2 at
            // 10 and d1 at 18 with count 5 give d2 a span of 18 - 10 + 5 = 13 ticks, the gap
            // between them included.
            for (int l = digests.Count - 1; l > 0; l--)
            {
                Digest d1 = digests[l];
                Digest d2 = digests[l - 1];
                if (d1.Note.NoteValue == d2.Note.NoteValue && d1.Note.Octave == d2.Note.Octave && IsInTune(d1) &&
                    IsInTune(d2))
                {
                    int missedTicks = d1.Index - d2.Index + d1.DigestCount;
                    d2.DigestCount = missedTicks;
                    digests.Remove(d1);
                }
            }

            // Set before the finishing steps, so the next live pass resumes after the readings
            // just processed.
            _updatePitchesLiveIndex = index + count;
            foreach (Digest d in digests)
            {
                d.FinaliseCloseness();
            }

            // Stops at 1, so the first digest is never dropped; dropping happens only when
            // DropUntunedPc is above 0.
            for (int l = digests.Count - 1; l > 0; l--)
            {
                if (DropUntunedPc > 0 && !IsInTune(digests[l]))
                {

                    DependencyService.Get<IPlatformDebug>().Error("DROPPED Untuned " + digests[l].Note.NoteValue);
                    digests.RemoveAt(l);
                }
            }

            // Contents are swapped in place, so holders of the shared reference see the result.
            _digestList.Clear();
            _digestList.AddRange(digests);
        }

        // Raised after the lock is released.
        DigestsUpdated?.Invoke(_digestList, new DigestEventArgs());
    }

    /// <summary>
    /// Accepts average closeness in [100 - DropUntunedPc, 100 + DropUntunedPc], e.g. 95 to 105 for
    /// 5; a negative value leaves the range empty.
    /// </summary>
    private bool IsInTune(Digest digest)
    {
        if (digest.AvgCloseness < 100f - DropUntunedPc || digest.AvgCloseness > 100f + DropUntunedPc)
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
        List<NoteCount> counts = new List<NoteCount>();
        for (int i = 0; i < count; i++)
        {
            NoteCount x = counts.FirstOrDefault(x => CheckNoteAndOctaveMatches(x, fillList[startIndex + i]));
            if (x != null)
            {
                x.Count++;
            }
            else
            {
                counts.Add(new NoteCount() { Note = fillList[startIndex + i], Count = 1 });
            }
        }

        // Descending order, so ordered[0] is the most common note.
        List<NoteCount> ordered = counts.OrderByDescending(x => x.Count).ToList();
        // E.g. a window of 6 gives 2, so notes seen twice or less are replaced.
        int minForFail = count / 3;

        if (ordered != null)
        {
            DetectedNote possibleValue = null;
            // On a tie, or when the leading note has no note value, rare notes become empty notes
            // instead.
            if (ordered?.Count >= 2 && ordered[0].Count > ordered[1].Count)
            {
                if (ordered[0].Note.NoteValue != null)
                {
                    possibleValue = ordered[0].Note;
                }
            }

            foreach (NoteCount o in ordered)
            {
                if (o.Count <= minForFail)
                {
                    for (int j = 0; j < count; j++)
                    {
                        if (fillList[j + startIndex].NoteValue == o.Note.NoteValue &&
                            fillList[j + startIndex].Octave == o.Note.Octave)
                        {
                            // Matches by note value and octave, so every occurrence of a rare note
                            // in the window is replaced, all with the same object.
                            fillList[j + startIndex] = possibleValue == null ? new DetectedNote() : possibleValue;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A null on either side counts as no match.
    /// </summary>
    private bool CheckNoteAndOctaveMatches(NoteCount n1, DetectedNote n2)
    {
        if (n1 == null || n2 == null)
        {
            return false;
        }

        return n1.Note.NoteValue == n2.NoteValue && n1.Note.Octave == n2.Octave;
    }

    /// <summary>
    /// Picks a note length for one digest from how long it lasts. Gaps to its neighbours shorter
    /// than three quarters of a demisemiquaver are ignored, and half of each other gap is added.
    /// Each length's ratio of this duration to its target is then checked longest first. Lengths
    /// below 0.75 are skipped, and the first that also passes the span check is written to the
    /// digest's note. Example at 20 ticks per beat: 20 ticks give 0.25 for a semibreve, 0.5 for a
    /// minim and 1.0 for a crotchet.
    /// </summary>
    private void TryFindNextNote(int digestIndex)
    {
        Digest d = Digests[digestIndex];

        CreateTargetTimings();

        Digest prev = digestIndex > 0 ? Digests[digestIndex - 1] : null;
        Digest next = Digests.Count > digestIndex + 1 ? Digests[digestIndex + 1] : null;

        // ?? binds looser than +, so a missing previous digest makes the start 0; a missing next
        // digest makes the stop the digest's own end.
        int startIndex = prev?.Index + prev?.DigestCount ?? 0;
        int stopIndex = next?.Index ?? d.Index + d.DigestCount;

        int missedFromPrev = d.Index - startIndex;
        int missedFromNext = stopIndex - (d.Index + d.DigestCount);

        // At 20 ticks per beat a demisemiquaver is 2.5 ticks, so gaps under 1.875 ticks are
        // ignored.
        if (missedFromPrev < _targetNoteTimings[(int) NoteLength.DemiSemiQuaver] * 0.75)
        {
            missedFromPrev = 0;
        }

        if (missedFromNext < _targetNoteTimings[(int) NoteLength.DemiSemiQuaver] * 0.75)
        {
            missedFromNext = 0;
        }

        // Integer halves: a gap of 5 ticks adds 2.
        int actualLength = d.DigestCount + missedFromPrev / 2 + missedFromNext / 2;
        for (int i = 0; i < (int) NoteLength.LENGTH; i++)
        {
            _actualNoteTimings[i] = actualLength / _targetNoteTimings[i];
        }

        for (int i = 0; i < (int) NoteLength.LENGTH; i++)
        {
            if (_actualNoteTimings[i] < 0.75f)
            {
                continue;
            }

            if (stopIndex - startIndex > _actualNoteTimings[i])
            {
                NoteLength length = (NoteLength) i;
                Digests[digestIndex].Note.Length = ToLength(length);
                Digests[digestIndex].Note.IsDotted = IsDotted(length);
                return;
            }
        }
    }


    /// <summary>
    /// Target duration in ticks of each length; dotted lengths are 1.5 times the plain value. E.g.
    /// at 20 ticks per beat a semibreve is 80, a dotted crotchet 30 and a quaver 10.
    /// </summary>
    private void CreateTargetTimings()
    {
        if (_targetNoteTimings == null)
        {
            _targetNoteTimings = new float[(int) NoteLength.LENGTH];
        }

        if (_targetTempo != TempoBpm)
        {
            _targetNoteTimings[(int) NoteLength.SemiBreveDot] = TicksPerBeat * 6;
            _targetNoteTimings[(int) NoteLength.SemiBreve] = TicksPerBeat * 4;
            _targetNoteTimings[(int) NoteLength.MinimDot] = TicksPerBeat * 2 * 1.5f;
            _targetNoteTimings[(int) NoteLength.Minim] = TicksPerBeat * 2;
            _targetNoteTimings[(int) NoteLength.CrotchetDot] = TicksPerBeat * 1.5f;
            _targetNoteTimings[(int) NoteLength.Crotchet] = TicksPerBeat;

            _targetNoteTimings[(int) NoteLength.QuaverDot] = TicksPerBeat / 2 * 1.5f;
            _targetNoteTimings[(int) NoteLength.Quaver] = TicksPerBeat / 2;
            _targetNoteTimings[(int) NoteLength.SemiQuaverDot] = TicksPerBeat / 4 * 1.5f;
            _targetNoteTimings[(int) NoteLength.SemiQuaver] = TicksPerBeat /  4;
            _targetNoteTimings[(int) NoteLength.DemiSemiQuaverDot] = TicksPerBeat / 8 * 1.5f;
            _targetNoteTimings[(int) NoteLength.DemiSemiQuaver] = TicksPerBeat  / 8;
        }
    }

    /// <summary>
    /// Assigns a length to every digest's note, then refills notes with those same note objects in
    /// digest order; an empty Digests leaves notes untouched.
    /// </summary>
    public void UpdateNotesFromDigests(ObservableCollectionFast<MusicNote> notes)
    {
        if (Digests.Count == 0)
        {
            return;
        }

        int min = int.MaxValue;
        int max = int.MinValue;

        List<int> distances = new List<int>();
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


    /// <summary>
    /// Together with ToLength, splits a NoteLength into the base length and dotted flag written to
    /// a note.
    /// </summary>
    private bool IsDotted(NoteLength l) =>
        l switch
        {
            NoteLength.SemiBreveDot => true,
            NoteLength.MinimDot => true,
            NoteLength.CrotchetDot => true,
            NoteLength.QuaverDot => true,
            NoteLength.SemiQuaverDot => true,
            NoteLength.DemiSemiQuaverDot => true,
            _ => false
        };

    /// <summary>
    /// LENGTH, the count marker, maps to null.
    /// </summary>
    private Length? ToLength(NoteLength l) =>
        l switch
        {
            NoteLength.SemiBreveDot => Length.Semibreve,
            NoteLength.SemiBreve => Length.Semibreve,
            NoteLength.MinimDot => Length.Minim,
            NoteLength.Minim => Length.Minim,
            NoteLength.CrotchetDot => Length.Crotchet,
            NoteLength.Crotchet => Length.Crotchet,
            NoteLength.Quaver => Length.Quaver,
            NoteLength.QuaverDot => Length.Quaver,
            NoteLength.SemiQuaverDot => Length.SemiQuaver,
            NoteLength.SemiQuaver => Length.SemiQuaver,
            NoteLength.DemiSemiQuaverDot => Length.DemiSemiQuaver,
            NoteLength.DemiSemiQuaver => Length.DemiSemiQuaver,
            _ => null
        };

    /// <summary>
    /// Ordered longest first for the search in TryFindNextNote; LENGTH is the count.
    /// </summary>
    private enum NoteLength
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

    /// <summary>
    /// Tally of one note and octave inside a smoothing window.
    /// </summary>
    private class NoteCount
    {
        public DetectedNote Note { get; set; }
        public int Count { get; set; }
    }
}
