/*
 * Builds ECG traces as lists of Position points (Sec, MV) and exposes them as properties that
 * raise PropertyChanged, so WPF bindings refresh when a list is replaced.
 * GeneratePositionsForSinRhytm makes one 15-point beat. The generators repeat that beat at an RR
 * interval and trim the result at 4.8 s, writing NormalRhytm or Arrhythmia. TreatArrhytmia then
 * reads Arrhythmia, and in AAI mode also NormalRhytm, to fill ArrhythmiaWithTreatment according to
 * SelectedPacingMode. An arrhythmia must therefore be generated first, and AAI also needs a sinus
 * trace.
 */
using EkgGraph;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PacemakerSimulator
{
	public class SimulationObject : INotifyPropertyChanged
	{
		private int _normalBpm;
		private List<Position> _normalRhytm;
		private List<Position> _arrythmia;
		private List<Position> _arrhythmiaWithTreatment;
		private int _bradyBpm;
		private List<Position> _bradyRhytm;
		private List<Position> _junctionRhytm;
		private List<Position> _sABlockRhythm;
		private List<string> _pacingMode;
		private string _selectedPacingMode;

		public SimulationObject()
		{
			// No handler can subscribe to PropertyChanged before construction ends, so these
			// setters only store values here.
			NormalBpm = 60;
			NormalRhytm = new List<Position>();
			Arrhythmia = new List<Position>();
			ArrhythmiaWithTreatment = new List<Position>();
			BradyRhytm = new List<Position>();
			BradyBpm = 60;
			PacingMode = new List<string>();
			// Each mode name must match a case label in TreatArrhytmia, or treatment falls to the
			// default branch.
			PacingMode.Add("OOO");
			PacingMode.Add("AOO");
			PacingMode.Add("AAI");
			SelectedPacingMode = "OOO";
		}

		public int NormalBpm
		{
			get { return _normalBpm; }
			set
			{
				_normalBpm = value;
				NotifyPropertyChanged("NormalBpm");
			}
		}

		public List<Position> NormalRhytm
		{
			get { return _normalRhytm; }
			set
			{
				_normalRhytm = value;
				NotifyPropertyChanged("NormalRhytm");
			}
		}

		public List<Position> Arrhythmia
		{
			get { return _arrythmia; }
			set
			{
				_arrythmia = value;
				NotifyPropertyChanged("Arrhythmia");
			}
		}

		public List<Position> ArrhythmiaWithTreatment
		{
			get { return _arrhythmiaWithTreatment; }
			set
			{
				_arrhythmiaWithTreatment = value;
				NotifyPropertyChanged("ArrhythmiaWithTreatment");
			}
		}

		public int BradyBpm
		{
			get { return _bradyBpm; }
			set
			{
				_bradyBpm = value;
				NotifyPropertyChanged("BradyBpm");
			}
		}

		public List<Position> BradyRhytm
		{
			get { return _bradyRhytm; }
			set
			{
				_bradyRhytm = value;
				NotifyPropertyChanged("BradyRhytm");
			}
		}

		public List<Position> JunctionRhytm
		{
			get { return _junctionRhytm; }
			set
			{
				_junctionRhytm = value;
				NotifyPropertyChanged("JunctionRhytm");
			}
		}

		public List<Position> SABlockRhytm
		{
			get { return _sABlockRhythm; }
			set
			{
				_sABlockRhythm = value;
				NotifyPropertyChanged("SABlockRhytm");
			}
		}

		public List<string> PacingMode
		{
			get { return _pacingMode; }
			set
			{
				_pacingMode = value;
				NotifyPropertyChanged("PacingMode");
			}
		}

		public string SelectedPacingMode
		{
			get { return _selectedPacingMode; }
			set
			{
				_selectedPacingMode = value;
				NotifyPropertyChanged("SelectedPacingMode");
			}
		}

		/// <summary>
		/// Builds one beat of exactly 15 points starting at Sec 0: six for the P wave and PR
		/// stretch, four for QRS and five for ST and T. TreatAAI slices traces by this count. At 60
		/// bpm QTDur is 0.4, so q, r, s and start fall at 0.19, 0.21, 0.23 and 0.25 s, stSegment at
		/// 0.39 and qtEnd at 0.57.
		/// </summary>
		private List<Position> GeneratePositionsForSinRhytm(double bpm, ECGparameters np)
		{
			// Only the P peak takes PAmp unscaled, and TreatAAI finds P peaks by that value.
			var items = new List<Position>()
			{
				new Position(np.PStart, 0),
				new Position(np.PEnd*0.33, np.PAmp*0.67),
				new Position(np.PEnd*0.5, np.PAmp),
				new Position(np.PEnd*0.67, np.PAmp*0.67),
				new Position(np.PEnd, 0),
				new Position(np.PQIntDur, 0)
			};

			var q = np.PQIntDur + 1.0 / 4 * np.QRSDur;
			var r = q + 1.0 / 4 * np.QRSDur;
			var s = r + 1.0 / 4 * np.QRSDur;
			var start = s + 1.0 / 4 * np.QRSDur;
			items.Add(new Position(q, np.QAmp));
			items.Add(new Position(r, np.RAmp));
			items.Add(new Position(s, np.SAmp));
			items.Add(new Position(start, 0));

			// The T points stay in time order only while qtEnd is past stSegment, which needs
			// QTDur above 0.22 s with these values.
			var stSegment = start + np.STSegDur;
			var qtEnd = np.PQIntDur + np.QTDur;
			var durX = qtEnd - stSegment;

			items.Add(new Position(stSegment, 0));
			items.Add(new Position(stSegment + 0.5 * durX, np.TAmp * 0.8));
			items.Add(new Position(stSegment + 0.67 * durX, np.TAmp));
			items.Add(new Position(stSegment + 0.8 * durX, np.TAmp * 0.6));
			items.Add(new Position(qtEnd, 0));
			return items;
		}

		public void GenerateSinRhytm(double bpm)
		{
			// QTDur scales with the square root of the RR interval: 0.4 s at 60 bpm, about 0.49 s
			// at 40 bpm.
			var np = new ECGparameters()
			{
				PStart = 0.0,
				PAmp = 0.18,
				PEnd = 0.095,
				PQIntDur = 0.17,
				QAmp = -0.2,
				RAmp = 1.1,
				SAmp = -0.48,
				QRSDur = 0.08,
				STSegDur = 0.14,
				TAmp = 0.25,
				QTDur = 0.4*Math.Sqrt(60/bpm)
			};

			// Empties the old list object in place before it is replaced, so anything still
			// holding that object sees it empty.
			NormalRhytm.Clear();
			var items = GeneratePositionsForSinRhytm(bpm, np);
			var rrInterval = 60/bpm;
			// At 75 bpm rrInterval is 0.8 and n is 6, so beats start at 0 through 4.0 s.
			var n = Math.Ceiling(4.8/rrInterval);
			var newItemsList = new List<Position>();

			for (int i = 0; i < n; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + i * rrInterval, item.MV)));
			}

			// Points past 4.8 s are dropped, so the last beat may stop partway. Assigning the
			// property raises PropertyChanged.
			NormalRhytm = newItemsList.Where(item => item.Sec <= 4.8).ToList();
		}

		/// <summary>
		/// Uses the same construction as GenerateSinRhytm, but writes Arrhythmia, the trace that
		/// TreatArrhytmia reads.
		/// </summary>
		public void GenerateSinBradycardia(double bpm)
		{
			var np = new ECGparameters()
			{
				PStart = 0.0,
				PAmp = 0.18,
				PEnd = 0.095,
				PQIntDur = 0.17,
				QAmp = -0.2,
				RAmp = 1.1,
				SAmp = -0.48,
				QRSDur = 0.08,
				STSegDur = 0.14,
				TAmp = 0.25,
				QTDur = 0.4 * Math.Sqrt(60 / bpm)
			};

			Arrhythmia.Clear();
			var items = GeneratePositionsForSinRhytm(bpm, np);
			var rrInterval = 60 / bpm;
			var n = Math.Ceiling(4.8 / rrInterval);
			var newItemsList = new List<Position>();

			for (int i = 0; i < n; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + i * rrInterval, item.MV)));
			}

			Arrhythmia = newItemsList.Where(item => item.Sec <= 4.8).ToList();
		}

		public void GenerateSinArrest()
		{
			// bpm is an int, so 60 / bpm and rrInterval use integer division. At 60 both are 1.
			int bpm = 60;
			var np = new ECGparameters()
			{
				PStart = 0.0,
				PAmp = 0.18,
				PEnd = 0.095,
				PQIntDur = 0.17,
				QAmp = -0.2,
				RAmp = 1.1,
				SAmp = -0.48,
				QRSDur = 0.08,
				STSegDur = 0.14,
				TAmp = 0.25,
				QTDur = 0.4 * Math.Sqrt(60 / bpm)
			};

			Arrhythmia.Clear();
			var items = GeneratePositionsForSinRhytm(bpm, np);
			var rrInterval = 60 / bpm;
			var numberOfRepeats = 2;
			var newItemsList = new List<Position>();

			for (int i = 0; i < numberOfRepeats; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + i * rrInterval, item.MV)));
			}

			// Zeroing PAmp flattens only the P wave, and this beat, placed at 2.5 s, has no point
			// at MV 0.18. TreatAAI therefore finds no P peak for it.
			np.PAmp = 0;
			var delay = rrInterval * 0.5;
			var asystole = GeneratePositionsForSinRhytm(bpm, np);
			newItemsList.AddRange(asystole.Select(item => new Position(item.Sec + numberOfRepeats * rrInterval + delay, item.MV)));

			// np is reused, so PAmp must be restored before the beats at 3.5 and 4.5 s are built.
			// The beat at 5.5 s falls to the 4.8 s filter.
			np.PAmp = 0.18;
			items = GeneratePositionsForSinRhytm(bpm, np);
			for (int i = 1; i <= 3; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + (numberOfRepeats + i) * rrInterval + delay, item.MV)));
			}

			Arrhythmia = newItemsList.Where(item => item.Sec <= 4.8).ToList();
		}

		/// <summary>
		/// At 60 bpm this writes Arrhythmia with beats at 0, 1, 3 and 4 s.
		/// </summary>
		public void GenerateSABlock()
		{
			int bpm = 60;
			var np = new ECGparameters()
			{
				PStart = 0.0,
				PAmp = 0.18,
				PEnd = 0.095,
				PQIntDur = 0.17,
				QAmp = -0.2,
				RAmp = 1.1,
				SAmp = -0.48,
				QRSDur = 0.08,
				STSegDur = 0.14,
				TAmp = 0.25,
				QTDur = 0.4 * Math.Sqrt(60 / bpm)
			};

			Arrhythmia.Clear();
			var items = GeneratePositionsForSinRhytm(bpm, np);
			var rrInterval = 60 / bpm;
			var numberOfRepeats = 2;
			var newItemsList = new List<Position>();

			for (int i = 0; i < numberOfRepeats; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + i * rrInterval, item.MV)));
			}

			// Skips one RR: after beats at 0 and 1 s, the next start at 3, 4 and 5 s. The 5 s beat
			// lies past 4.8 s, so only the beat at 2 s is missing.
			var delay = rrInterval;
			items = GeneratePositionsForSinRhytm(bpm, np);
			for (int i = 0; i < 3; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + (numberOfRepeats + i) * rrInterval + delay, item.MV)));
			}

			Arrhythmia = newItemsList.Where(item => item.Sec <= 4.8).ToList();
		}

		/// <summary>
		/// Each branch clears the old list in place and then assigns a new one, which raises
		/// PropertyChanged.
		/// </summary>
		public void TreatArrhytmia()
		{
			// With no arrhythmia generated, the previous treated trace is left unchanged.
			if (Arrhythmia.Count == 0)
			{
				return;
			}

			switch (SelectedPacingMode)
			{
				case "OOO":
					ArrhythmiaWithTreatment.Clear();
					// OOO adds no pacing. The result is a new list holding the same Position
					// objects as Arrhythmia.
					ArrhythmiaWithTreatment = Arrhythmia.ToList();
					break;

				case "AAI":
					ArrhythmiaWithTreatment.Clear();
					ArrhythmiaWithTreatment = TreatAAI();
					break;

				case "AOO":
					ArrhythmiaWithTreatment.Clear();
					ArrhythmiaWithTreatment = TreatAOO();
					break;

				// An unknown mode only empties the current list in place. Nothing is assigned, so
				// no PropertyChanged is raised.
				default:
					ArrhythmiaWithTreatment.Clear();
					return;
			}
		}

		/// <summary>
		/// Paces at a fixed rate without reading Arrhythmia: a NormalBpm sinus trace plus a spike
		/// at the start of every beat. The 60.0 keeps the division in floating point, and at 60 bpm
		/// the spikes land at 0, 1, 2, 3 and 4 s.
		/// </summary>
		private List<Position> TreatAOO()
		{
			ECGparameters np = new ECGparameters()
			{
				PStart = 0.0,
				PAmp = 0.18,
				PEnd = 0.095,
				PQIntDur = 0.17,
				QAmp = -0.2,
				RAmp = 1.1,
				SAmp = -0.48,
				QRSDur = 0.08,
				STSegDur = 0.14,
				TAmp = 0.25,
				QTDur = 0.4 * Math.Sqrt(60.0 / NormalBpm)
			};

			var items = GeneratePositionsForSinRhytm(NormalBpm, np);
			var rrInterval = 60.0 / NormalBpm;
			var n = Math.Ceiling(4.8 / rrInterval);
			var newItemsList = new List<Position>();

			for (int i = 0; i < n; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + i * rrInterval, item.MV)));
			}

			for (int i = 0; i < n; i++)
			{
				// The three points share one Sec, forming a spike from 0 down to -0.5 and back.
				newItemsList.Add(new Position(i * rrInterval, 0.0));
				newItemsList.Add(new Position(i * rrInterval, -0.5));
				newItemsList.Add(new Position(i * rrInterval, 0.0));
			}

			return newItemsList.Where(item => item.Sec <= 4.8).ToList();
		}

		/// <summary>
		/// Keeps each Arrhythmia beat whose gap from the previous P peak is at most 60 / NormalBpm.
		/// Otherwise it puts in the NormalRhytm beat with the same index, plus a spike. A beat cut
		/// at 4.8 s is taken as far as it goes.
		/// </summary>
		private List<Position> TreatAAI()
		{
			// Only a full P peak has MV exactly 0.18, so this yields one point per beat that has a
			// P wave.
			var atrialStimulus = Arrhythmia.Where(x => x.MV == 0.18).ToList();
			var RR = new List<double>();

			// RR[i] is the gap between P peaks i and i+1, and it decides how beat i+1 is handled.
			for (int i = 1; i < atrialStimulus.Count(); i++)
			{
				RR.Add(atrialStimulus[i].Sec - atrialStimulus[i - 1].Sec);
			}

			// At NormalBpm 80, TH is 0.75 s. The SA block gaps of about 1, 2 and 1 s all exceed
			// it, so beats come from NormalRhytm at 0.75, 1.5 and 2.25 s.
			var TH = 60.0 / NormalBpm;
			var newList = new List<Position>();
			// The first 15 points, beat 0, are always kept.
			newList.AddRange(SelectFromList(Arrhythmia, 0, 15));
			double diff = 0.0;
			for (int i = 0; i < RR.Count; i++)
			{
				if (RR[i] <= TH)
				{
					// Indices (i+1)*15 to (i+2)*15 hold beat i+1 only while every Arrhythmia beat
					// before it has 15 points and a P peak.
					var tempList = SelectFromList(Arrhythmia, (i + 1) * 15, (i + 2) * 15);
					foreach (var item in tempList)
					{
						item.Sec += diff;
					}
					newList.AddRange(tempList);
				}
				else
				{
					// First throws InvalidOperationException when NormalRhytm has no point at
					// index (i+1)*15, for example while it is still empty.
					var tempListCorr = SelectFromList(NormalRhytm, (i + 1) * 15, (i + 2) * 15);
					var tempPosition = tempListCorr.First();
					// The spike sits at the replacement beat's first point, its P start.
					newList.Add(new Position(tempPosition.Sec, 0.0));
					newList.Add(new Position(tempPosition.Sec, -0.5));
					newList.Add(new Position(tempPosition.Sec, 0.0));

					newList.AddRange(tempListCorr);
				}
			}
			return newList;
		}

		/// <summary>
		/// Takes indices from, up to but not including to, stopping at the end of the list.
		/// </summary>
		private List<Position> SelectFromList(IList<Position> list, int from, int to)
		{
			var items = new List<Position>();
			// If from is at or past the end, or to is not above from, the result is an empty list.
			for (int i = from; i < to && i < list.Count; i++)
			{
				items.Add(list[i]);
			}
			return items;
		}

		private List<Position> GeneratePoints(int bpm)
		{
			int coef = 60 / bpm;

			var items = new List<Position>() {
				new Position(0.0, 0.1),
				new Position(0.2, 0.1),
				new Position(0.22, 0.2),
				new Position(0.24, 0.27),
				new Position(0.26, 0.29),
				new Position(0.28, 0.25),
				new Position(0.29, 0.1),

				new Position(0.372, 0.1),
				new Position(0.384, 0.0),
				new Position(0.42, 1.0),
				new Position(0.45, -0.2),
				new Position(0.465, 0.1),
				new Position(0.6, 0.1),
				new Position(0.64, 0.25),
				new Position(0.68, 0.3),
				new Position(0.7, 0.33),
				new Position(0.72, 0.32),
				new Position(0.76, 0.25),
				new Position(0.78, 0.1),
				new Position(0.84, 0.1),
				new Position(0.86, 0.15),
				new Position(0.88, 0.1),
				new Position(1.0, 0.1)
			}.Select(item => new Position(item.Sec * coef, item.MV)).ToList();

			var n = Math.Ceiling(3.2 / coef);
			var newItemsList = new List<Position>();

			for (int i = 0; i < n; i++)
			{
				newItemsList.AddRange(items.Select(item => new Position(item.Sec + i * coef, item.MV)));
			}

			return newItemsList.Where(item => item.Sec <= 3.2).ToList();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Setters pass their property name explicitly, and it must equal the property name for
		/// bindings to refresh. The null-conditional call does nothing when no handler is attached.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName]String propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
