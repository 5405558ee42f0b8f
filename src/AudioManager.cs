/*
 * Plays two kinds of audio: one-shot sound effects on a pool of Unity AudioSources, and note
 * events for LibPd that are timed to metronome ticks. Effect requests are deduplicated into a
 * queue, and Update drains that queue each frame. Node notes become note-on/note-off pairs. While
 * the metronome plays, these go into sortingEventList, and the playing bridge (built over that
 * list and the playing buffer) transfers them when TransferReadyEvents is called. LibPdTicked then
 * dispatches them when they fall due. When the metronome is stopped, the pairs go to the realtime
 * bridge instead. LibPdTicked also measures tick overrun, which Update uses to push the metronome
 * lookahead later. Mixer volumes, snapshots and tempo are routed through here too.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Assets.Scripts.Audio.SFX;
using Cadence;

[Serializable]
public class AudioSoundBank {
	public string name;
	public List<AudioClipData> clips;
	/// <summary>
	/// Built lazily on the first Lookup call from clips and never rebuilt, so Lookup does not see
	/// clips added or changed after that first call.
	/// </summary>
	private Dictionary<int, AudioClipData> lookup;
	public AudioSoundBank() {
		clips = new List<AudioClipData>();
	}

	/// <summary>
	/// Returns the clip whose note matches noteId, or the first clip when none matches. With an
	/// empty clips list that fallback throws. Two clips sharing a note make the first Lookup throw,
	/// because Dictionary.Add rejects duplicate keys.
	/// </summary>
	public AudioClipData Lookup(int noteId) {
		if (lookup == null) {
			lookup = new Dictionary<int, AudioClipData>();
			foreach (var item in clips) {
				lookup.Add(item.note, item);
			}
		}
		if (!lookup.ContainsKey(noteId)) {
			return clips[0];
		}
		return lookup[noteId];
	}
}

[Serializable]
public class AudioClipData {
	public AudioManager.SfxKeys key;
	public AudioClip clip;
	public bool bypassListenerFX;
	/// <summary>
	/// PlaySoundQueue multiplies this by the manager's volume before the volume adapter.
	/// PlayNodeBurnoutHum uses it unchanged as the source volume.
	/// </summary>
	public float volume = 1f;
	public int note = 60;
}

public class AudioManager : MonoBehaviour {
	/// <summary>
	/// Values are set explicitly because Unity serializes enum fields as their integer. Renumbering
	/// would change which sound an already-configured asset refers to. PlaySFX ignores None.
	/// </summary>
	public enum SfxKeys {
		None=0,

		//Play/Edit:
		TargetCursorComplete=6,
		TutorialSuccess=7,
		DestructiveOpBig=8,
		TutorialLineDrawn=9,

		//Browse:
		ItemOver=50,
		ItemOut=60,
		ScrollOver=65,

		//Shared:
		Acknowledgement1=70,
		Acknowledgement2=71,
		Acknowledgement3=72,
		BtnVeryPolite=75,
		PanelShow1=76,
		PanelShow2=77,

		//Unused:
		PopUp=80,
		OptionSelected=90,

		OverworldCompleted=94,
		OverworldAvailable=95,
		OverworldAvailableFirst=99,
		OverworldSpecial=96,
		OverworldSpecialTrigger=97,
		OverworldSpecialDenied=98,
		OverworldLineAnim=100,
		OverworldRevealNextSection=110,
		OverworldNextSection=120,
		OverworldPrevSection=130
	}

	public const float MIN_BPM = 40;
	public const float MAX_BPM = 220;

	/// <summary>
	/// Range used by GetRandomBPM; it is narrower than the MIN_BPM..MAX_BPM clamp applied by the
	/// BPM setter.
	/// </summary>
	public const float MIN_NEW_BPM = 75;
	public const float MAX_NEW_BPM = 140;

	//Audio
	public float defaultBpm = 80f;
	public bool debug = false;
	[Range(0, 2f)] public float noteLength;
	public List<AudioSoundBank> soundBanks;
	public AudioClipData successClipData;
	public AudioClipData errorClipData;
	public AudioClipData nodeBurnoutClipData;
	public AudioClipData nodeBurnoutHumClipdata;
	public AudioMixerGroup sfxMixerGroup;
	public AudioMixer mixer;
	public AudioMixerSnapshot snapshotIntro;
	public AudioMixerSnapshot snapshotPlay;
	public float musicFadeInTime = 0f;
	public float musicFadeOutTime = 0f;

	public string volumeNameSFX;
	public string volumeNameMusic;
	/// <summary>
	/// Mixer parameter names indexed by MIDI channel in SetVolumeForChannel; a channel past the end
	/// of the list throws.
	/// </summary>
	public List<string> volumeNames;
	/// <summary>
	/// Master SFX multiplier applied to each queued clip's own volume.
	/// </summary>
	public float volume = 1f;

	public SfxBank sfxBank;

	/// <summary>
	/// Pool of AudioSources on this GameObject. GetSource only ever adds to it, so it grows to the
	/// largest number of clips playing at once.
	/// </summary>
	private List<AudioSource> audioSources;
	private Dictionary<int, AudioClipData> clipLookup;
	/// <summary>
	/// One-shot clips waiting for the next Update; PlaySound keeps at most one entry per
	/// AudioClipData instance.
	/// </summary>
	private Queue<AudioClipData> queuedClips;
	private List<AudioClipData> currentSoundBank;

	private LogInverseAdapter volumeAdapter = new LogInverseAdapter(new MidiMapping{ range = 1f, offset = 0f });
	private LogUnitySliderAdapter volumeMixerAdapter = new LogUnitySliderAdapter();

	private Metronome metronome;
	private LevelManager levelManager;
	private EnsembleManager ensembleManger;
	private TrackManager trackManager;
	private UserManager userManager;
	private ViewController viewController;

	/// <summary>
	/// The sorting lists feed the buffers through the bridges. LibPdTicked drains the buffers.
	/// </summary>
	private AudioEventList sortingEventList;
	private AudioEventList realtimeSortingEventList;
	private LockfreeAudioEventBuffer playingAudioBuffer;
	private LockfreeAudioEventBuffer realtimeAudioBuffer;
	private AudioEventBridge playingBridge;
	private AudioEventBridge realtimeBridge;

	/// <summary>
	/// Last music volume, kept so SetVolumeForChannel can scale each channel by it.
	/// </summary>
	private float vol01 = 1f;

	public event Action<float> BPMChaged;

	// This is delightfully racy code, but it seems to work...
	private ulong lastSample;
	private long lastProcessTime;
	private int recordCount = 0;

	/// <summary>
	/// Tick overrun measured in LibPdTicked. The large negative start keeps Update from adjusting
	/// lookahead before the first measurement while playing.
	/// </summary>
	private int ticksAhead = -100000;


	/// <summary>
	/// The event lists, buffers and bridges are created before LibPdTicked is registered, because
	/// that callback dequeues from both buffers.
	/// </summary>
	void Start(){
		audioSources = new List<AudioSource>( 4 );
		queuedClips = new Queue<AudioClipData>();

		levelManager =Main.GetManager<LevelManager>();
		ensembleManger = Main.GetManager<EnsembleManager>();
		metronome = Main.GetManager<Metronome>();
		trackManager = Main.GetManager<TrackManager>();
		userManager = Main.GetManager<UserManager>();
		viewController = Main.GetView<ViewController>();

		userManager.currentUser.Bind(OnUserChanged);

		viewController.mode.Bind(OnViewModeChanged);

		sortingEventList = new AudioEventList();
		realtimeSortingEventList = new AudioEventList();
		playingAudioBuffer = new LockfreeAudioEventBuffer();
		realtimeAudioBuffer = new LockfreeAudioEventBuffer();
		playingBridge = new AudioEventBridge( sortingEventList, playingAudioBuffer );
		realtimeBridge = new AudioEventBridge( realtimeSortingEventList, realtimeAudioBuffer );

		LibPdWrapper.AddTickedListener( LibPdTicked );
	}

	/// <summary>
	/// Intro and Overworld fade to the intro snapshot over musicFadeInTime; Play, Edit and Browse
	/// fade to the play snapshot over musicFadeOutTime.
	/// </summary>
	private void OnViewModeChanged(ViewController.Modes mode) {
		switch (mode) {
			// snapshot switching
			case ViewController.Modes.Intro:
			case ViewController.Modes.Overworld:
				this.snapshotIntro.TransitionTo(this.musicFadeInTime);
				break;
			case ViewController.Modes.Play:
			case ViewController.Modes.Edit:
			case ViewController.Modes.Browse:
				snapshotPlay.TransitionTo(this.musicFadeOutTime);
				break;
			default:
				Debug.LogError($"Unhandled view mode: {mode}");
				break;
		}
	}

	/// <summary>
	/// Applies the user's saved SFX and music volumes; a null user or null settings leaves the
	/// mixer as it is.
	/// </summary>
	private void OnUserChanged(UserData user) {
		if (user != null && user.settings != null) {
			this.SetVolumeSFX(user.settings.volSFX.Value);
			this.SetVolumeMusic(user.settings.volMusic.Value);
		}
	}

	void Update() {
		PlaySoundQueue();

		if (this.ticksAhead > 0 && metronome.playing) {
			// Alright this is hacky, but I can live with this "fix" for now.
			// If we drifted ahead (e.g. handle samples came out of order) then put off the
			// lookahead time delta to account for the amount we've drifted.
			if (metronome.currentTick.tickTime == 0) {
				// A tickTime of 0 pushes the start lookahead instead of the running one. Only
				// LibPdTicked recomputes ticksAhead, so a push of 1024 repeats every frame until a
				// later tick measures no overrun.
				metronome.startLookahead += 1024;	// just push to the end
			}
			else {
				metronome.lookAhead += 1024;
			}

			Debug.Log($"Metronome prediction adjusted: start {metronome.startLookahead}, playback {metronome.lookAhead} - [overrun by {ticksAhead} ticks]");
		}
	}

	/// <summary>
	/// Silences pending notes before switching to the level's tempo, which goes through the
	/// clamping BPM setter.
	/// </summary>
	private void OnLevelLoad(){
		StopSound();
		BPM = levelManager.CurrentLevel.bpm;
	}

	/// <summary>
	/// Schedules the node's notes from now, using the metronome's running tick count truncated to
	/// int.
	/// </summary>
	public void PlaySound(Node node) {
		this.PlaySound(node, (int)metronome.TicksSinceDawnOfTime);
	}

	/// <summary>
	/// Each note becomes a note-on plus a velocity-0 note-on that acts as its note-off. With tick
	/// 100, start 4 and length 8, they fall on ticks 104 and 112. While the metronome plays they go
	/// into sortingEventList for the playing bridge; otherwise they go straight to the realtime
	/// bridge. A negative GetNote skips the whole node.
	/// </summary>
	public void PlaySound(Node node, int tick) {
		if (node.GetNote() < 0) {
			return;
		}
		
		for (var i = 0; i < node.notes.Count; i++) {
			var note = node.notes[i];
			var channel = this.trackManager.GetMidiChannel(node.TrackID.Value);

			// The idea is that we can give "Start" to this metronome and trigger events and "flip the switch"
			// to latch the metronome until they're all done & dispatched.
			var noteOn = new NoteOnAudioEvent();
			noteOn.SetNoteOnProps(
				channel,
				note.midi,
				velocity: 127,
				tick: tick + note.start,
				node: node
			);

			var noteOff = new NoteOnAudioEvent();
			noteOff.SetNoteOnProps(
				channel,
				note.midi,
				velocity: 0,
				tick: tick + note.start + note.length
			);

			if (metronome.playing) {
				this.sortingEventList.Write(noteOn);
				this.sortingEventList.Write(noteOff);
			} else {
				this.realtimeBridge.AddRealtimeEvent(noteOn);
				this.realtimeBridge.AddRealtimeEvent(noteOff);
			}
		}
	}

	// This is the main loop for LibPd which will be driving most of the sequencing
	void LibPdTicked(ulong sample) {
		// Dispatches every event the buffers report ready. The playing buffer is drained only
		// while the metronome plays, against its playback tick. The realtime buffer is drained on
		// every call, against the tick that SampleToTick gives with its second argument true.
		int tick = 0;
		this.lastSample = sample;

		if (metronome.playing) {
			tick = (int)metronome.SampleToTick(sample);

			// So this is the time we're actually tick'ing in, which can be different (occassionally)
			// from what we were asked for or expected. On mobile this is not bueno.
			// But also what's quite odd is that I think it's also leading to the assumption that we can
			// give events added to the playingAudioBuffer *after* our tick point, which we should never do.
			// I don't know if that would work in the grand scheme.
			this.ticksAhead = tick - metronome.tickTime;
			// lastProcessTime is read only by the debug overlay.
			this.lastProcessTime = metronome.SampleToTick(sample);

			while (this.playingAudioBuffer.HasNext(tick)) {
				this.playingAudioBuffer.Dequeue(tick).Dispatch();
			}
		}

		var rtTick = (int)this.metronome.SampleToTick(sample, true);
		while (this.realtimeAudioBuffer.HasNext(rtTick)) {
			this.realtimeAudioBuffer.Dequeue(rtTick).Dispatch();
		}
	}

	/// <summary>
	/// Queues a clip for the next Update. A clip already waiting is not queued again (compared by
	/// reference), so repeated requests within one frame play it once.
	/// </summary>
	private void PlaySound(AudioClipData clipData) {
		if (queuedClips.Contains(clipData)) {
			return;
		}
		queuedClips.Enqueue(clipData);
	}

	public void PlaySFX(AudioManager.SfxKeys key) {
		if (key == SfxKeys.None) {
			return;
		}

		// A key with no sound in sfxBank only logs a warning.
		var clipData = this.sfxBank.GetSfx(key);
		if (clipData == null) {
			Debug.LogWarning("No sounds assigned to key: "+key.ToString());
			return;
		}
		PlaySound(clipData);
	}

	/// <summary>
	/// Starts every queued clip on an idle source. For example, clip volume 0.5 with manager volume
	/// 1 passes 0.5 through volumeAdapter to get the source volume.
	/// </summary>
	private void PlaySoundQueue() {
		while(queuedClips.Count > 0) {
			var source = GetSource();
			var clipData = queuedClips.Dequeue();
			source.clip = clipData.clip;
			source.volume = volumeAdapter.ValueFrom01( clipData.volume * volume );
			source.bypassListenerEffects = clipData.bypassListenerFX;
			source.Play();
		}
	}

	public void PlayError(){
		PlaySound(errorClipData);
	}

	/// <summary>
	/// Plays immediately rather than through the queue, using the clip's volume as-is. Returns the
	/// source to the caller; GetSource will not hand that source out again while it is still
	/// playing.
	/// </summary>
	public AudioSource PlayNodeBurnoutHum(){
		var source = GetSource();
		source.clip = nodeBurnoutHumClipdata.clip;
		source.volume = nodeBurnoutHumClipdata.volume;
		source.bypassListenerEffects = nodeBurnoutHumClipdata.bypassListenerFX;
		source.Play();
		return source;
	}

	public void PlayNodeBurnout(){
		PlaySound(nodeBurnoutClipData);
	}

	public void PlaySuccess(){
		PlaySound(successClipData);
	}

	/// <summary>
	/// Does nothing while the metronome is stopped or before Start has built the bridge.
	/// </summary>
	public void TransferReadyEvents(int currentTick, int lookaheadTicks) {
		if (metronome.playing && playingBridge != null) {
			playingBridge.TransferReadyEvents(currentTick, lookaheadTicks);
		}
	}

	//Stops all scheduled sounds and clears the list
	public void StopSound()
	{
		StopNotes();
	}

	/// <summary>
	/// Empties both buffers, both bridges and both sorting lists. Note-ons are dropped, but each
	/// velocity-0 event is dispatched so that notes already sounding get released instead of
	/// hanging.
	/// </summary>
	public void StopNotes() {
		while (this.playingAudioBuffer.HasNext()) {
			var evt = this.playingAudioBuffer.Dequeue();
			// Ensure any note-ofs get dispatched
			if (evt != null && evt is NoteOnAudioEvent && ((NoteOnAudioEvent)evt).Velocity == 0) {
				evt.Dispatch();
			}
		}

		while (this.realtimeAudioBuffer.HasNext()) {
			var evt = this.realtimeAudioBuffer.Dequeue();
			// Ensure any note-ofs get dispatched
			if (evt != null && evt is NoteOnAudioEvent && ((NoteOnAudioEvent)evt).Velocity == 0) {
				evt.Dispatch();
			}
		}

		this.playingBridge.ClearBuffers();
		this.realtimeBridge.ClearBuffers();


		// Flush sorting tables
		while(this.sortingEventList.HasNext()) {
			var evt = this.sortingEventList.Dequeue();
			// Ensure any note-ofs get dispatched
			if (evt != null && evt is NoteOnAudioEvent && ((NoteOnAudioEvent)evt).Velocity == 0) {
				evt.Dispatch();
			}
		}
		while(this.realtimeSortingEventList.HasNext()) {
			var evt = this.realtimeSortingEventList.Dequeue();
			// Ensure any note-ofs get dispatched
			if (evt != null && evt is NoteOnAudioEvent && ((NoteOnAudioEvent)evt).Velocity == 0) {
				evt.Dispatch();
			}
		}
	}

	//Immediately mute all notes on all channels
	public void Panic()
	{
		// Sends velocity 0 for MIDI notes 36 through 96 inclusive (61 per channel) on each active
		// instrument's channel; notes outside that span are not touched.
		for (int i = 0; i < ensembleManger.ActiveInstruments.Count; i++)
		{
			int channel = ensembleManger.ActiveInstruments[i].LibPDMidiChannel;
			for (int ii = 36; ii <= 96; ii++)
			{
				LibPdWrapper.SendNoteOn(channel, ii, 0);
			}
		}
	}

	/// <summary>
	/// Maps the 0..1 value through volumeMixerAdapter before writing the named mixer parameter.
	/// </summary>
	public void SetVolumeSFX(float val01){
		float convertedVolume = volumeMixerAdapter.ValueFrom01(val01);
		mixer.SetFloat(volumeNameSFX, convertedVolume);
	}

	public void SetVolumeMusic(float val01){
		this.vol01 = val01;

		float convertedVolume = volumeMixerAdapter.ValueFrom01(val01);
		mixer.SetFloat(volumeNameMusic, convertedVolume);
	}

	/// <summary>
	/// Per-channel volume is scaled by the music volume first: a channel at 0.5 with music at 0.8
	/// sends 0.4 to the adapter.
	/// </summary>
	public void SetVolumeForChannel(int channel, float vol01){
		float convertedVolume = volumeMixerAdapter.ValueFrom01(vol01 * this.vol01);
		mixer.SetFloat(volumeNames[channel], convertedVolume);
	}

	//Returns an idle audio source, adding a new one if none is free
	private AudioSource GetSource(){
		foreach (var src in audioSources) {
			if (!src.isPlaying) {
				return src;
			}
		}
		// New sources output to the SFX mixer group and do not loop.
		var newSrc = gameObject.AddComponent<AudioSource>();
		newSrc.outputAudioMixerGroup = sfxMixerGroup;
		audioSources.Add( newSrc );
		newSrc.loop = false;
		return newSrc;
	}

	//Helm Stuff

	public float BPM {
		get {
			return metronome.bpm;
		}
		// Tempo is clamped to 40..220 before reaching the metronome, Helm and the listeners.
		set {
			// Helm and the listeners receive metronome.bpm read back after SetBPM, so a request of
			// 300 reaches them as 220.
			metronome.SetBPM(Mathf.Clamp(value, MIN_BPM, MAX_BPM));
			AudioHelm.Native.SetBpm(metronome.bpm);
			EventExtensions.Dispatch<float>(BPMChaged, metronome.bpm);
		}
	}

	public float GetRandomBPM(){
		// Random.Range with float arguments can return both ends; rounding gives a whole tempo,
		// e.g. 97.6 becomes 98, within 75..140.
		return Mathf.Round(UnityEngine.Random.Range(MIN_NEW_BPM, MAX_NEW_BPM));
	}

	public float TimePerNote
	{
		get
		{
			return (float)metronome.secPerBeat;
		}
	}

	public AudioEventBridge PlayingBridge {
		get => this.playingBridge;
	}

	public AudioEventBridge RealtimeBridge {
		get => this.realtimeBridge;
	}

	#region DEBUG
	/// <summary>
	/// Debug overlay showing the tick counters and every event in sortingEventList.
	/// </summary>
	void OnGUI() {
		if (!debug)
			return;
		
		GUILayout.BeginHorizontal();
		GUI.color = Color.black;
		GUILayout.Label("Ticks: " + (metronome.playing ? metronome.tickTime : (int)metronome.TicksSinceDawnOfTime).ToString()
			+ "      " + this.lastProcessTime.ToString()+ "    ahead: "+this.ticksAhead.ToString()
			+ "   lookahead: "+metronome.lookAhead.ToString());
		GUILayout.EndHorizontal();

		var node = this.sortingEventList.List.First;
		if (node != null) {
			PrintItem(node.Value);
			while (node.Next != null) {
				node = node.Next;
				PrintItem(node.Value);
			}
		}
	}

	/// <summary>
	/// Casts every event to NoteOnAudioEvent; any other event type in the list throws
	/// InvalidCastException.
	/// </summary>
	void PrintItem(IAudioEvent evt) {
		GUILayout.BeginHorizontal();
		var noteEvt = (NoteOnAudioEvent)evt;
		GUILayout.Label("Tick: " + noteEvt.Tick.ToString(), GUILayout.MinWidth(150f));
		GUILayout.Label("Note: " + noteEvt.Pitch.ToString(), GUILayout.MinWidth(150f));
		GUILayout.Label("Vel: " + noteEvt.Velocity.ToString(), GUILayout.MinWidth(150f));
		GUILayout.Label("Channel: " + noteEvt.Channel.ToString(), GUILayout.MinWidth(150f));

		GUILayout.EndHorizontal();
	}
	#endregion
}
