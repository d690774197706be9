/*
 * Thin private wrappers around EZReplayManager for recording, stopping, playback, and saving or
 * loading replays.
 */
using UnityEngine;

public class RecorderControl : MonoBehaviour {
	
	void startRecording() {
		EZReplayManager.record();	
	}
	
	void stopRecording() {
		// Stopping alone does not leave the manager idle, so the mode is switched explicitly.
		EZReplayManager.stop();
		EZReplayManager.switchModeTo(EZReplayManager.Mode.IDLE);
	}
	
	void playRecording(bool loop) {
	 	EZReplayManager.play(0, true, false, false);	
	}
	
	void saveRecording(string filename) {
	 	EZReplayManager.saveToFile(filename);	
	}
	
	void loadRecording(string filename) {
		EZReplayManager.loadFromFile(filename);
	}
}
