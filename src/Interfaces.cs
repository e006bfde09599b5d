using UnityEngine;
using System.IO;

// Save document system interfaces.
public interface ISaveable {
	// Calls save on any data that will need to be saved.
	void Save(SaveObject saveObject, SaveDocument document);
	
	// Calls load on any data that will need to be loaded.
	void Load(SaveObject saveObject, SaveDocument document);
}

/// <summary>
/// ReadBinary must read fields in the same order and types that WriteBinary wrote them.
/// </summary>
public interface IBinarizable {
    void WriteBinary(BinaryWriter writer);
    void ReadBinary(BinaryReader reader);
}

public interface CountDownCallBack
{
	void onCountDownTimeUp(TimerController sender, int passTime);
};
