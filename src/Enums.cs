/*
 * Declares the enumerations shared across the application's camera views, sequencing, input
 * mapping, styling, messaging and licence checks. Each member has an explicit number, so a value
 * stored or sent as an integer keeps its meaning only while that number stays with that member.
 * Types marked Serializable can be held in serialized fields and saved data. Appending new members
 * at the end keeps existing numbers stable, while inserting or reordering them shifts those
 * numbers.
 */
using System;

[Serializable]
public enum AssetType
{
	Recording = 0,
	Sequence = 1,
}

[Serializable]
public enum Axis
{
	X = 0,
	Y = 1,
	Z = 2,
	None = 3,
}

public enum ButtonRole
{
	Execute = 0,
	Escape = 1,
	None = 2,
}

[Serializable]
public enum CameraOrientation
{
	/// <summary>
	/// ViewManager fills its camera dropdown with Enum.GetName of each orientation and matches the
	/// chosen string back the same way, so member names are also the displayed titles. Free is the
	/// only orientation that rotates and dollies the camera; the other six pan and change
	/// orthographic size.
	/// </summary>
	Free = 0,
	Right = 1,
	Top = 2,
	Front = 3,
	Left = 4,
	Bottom = 5,
	Back = 6,
}

public enum CursorShape
{
	Arrow = 0,
	Cross = 1,
	Default = 2,
	Forbidden = 3,
	HandClosed = 4,
	HandOpen = 5,
	HandPointing = 6,
	None = 7,
	SizeAll = 8,
	SizeHorizontal = 9,
	SizeVertical = 10,
	SplitHorizontal = 11,
	SplitVertical = 12,
	Wait = 13,
}

[Serializable]
public enum DestinationDimension
{
	Position = 0,
	Rotation = 1,
	Scale = 2,
	FieldOfView = 3,
	Master = 4,
}

public enum DialogPriority
{
	NoIcon = 0,
	Question = 1,
	Information = 2,
	Warning = 3,
	Critical = 4,
}

public enum DragDropObjectType
{
	RecordingAsset = 0,
	None = 1,
}

public enum DropValidation
{
	Valid = 0,
	Invalid = 1,
}

public enum FXColor
{
	Black = 0,
	Focus = 1,
	Line = 2,
	Selection = 3,
	FillPanelMinus2 = 4,
	FillPanelMinus1 = 5,
	FillPanel = 6,
	FillPanelPlus1 = 7,
	FillPanelPlus2 = 8,
	FillDarken = 9,
	FillLighten = 10,
	TextDisabled = 11,
	TextDarker = 12,
	TextDefault = 13,
	TextHover = 14,
	TextSelection = 15,
	BbuttonDisabled = 16,
	ButtonDefault = 17,
	ButtonHover = 18,
	ButtonSelection = 19,
	Recording = 20,
	NotRecording = 21,
	Failure = 22,
	Transparent = 23,
	SequenceItem = 24,
}

public enum FXSize
{
	None = 0,
	PaddingSmall = 1,
	PaddingDefault = 2,
	PaddingLarge = 3,
	FontSmall = 4,
	FontDefault = 5,
	FontLarge = 6,
	Icon = 7,
	LineHeight = 8,
}

public enum FocusObject
{
	InputField = 0,
	Asset = 1,
	SequenceTrack = 2,
	SequenceItem = 3,
	None = 4,
	Modifier = 5,
}

[Serializable]
public enum Format
{
	PAL = 0,
	PALF = 1,
	NTSC = 2,
	NTSCF = 3,
	Film = 4,
	Show = 5,
	Unknown = 6,
}

public enum MagnificationHandle
{
	Left = 0,
	Right = 1,
}

[Serializable]
public enum MappableAction
{
	New = 0,
	Open = 1,
	Save = 2,
	SaveAs = 3,
	Quit = 4,
	Undo = 5,
	Redo = 6,
	LoopingToggle = 7,
	FirstFrame = 8,
	PreviousFrame = 9,
	NextFrame = 10,
	PlayBackward = 11,
	PlayForward = 12,
	PlayToggle = 13,
	Pause = 14,
}

public enum MessagePriority
{
	/// <summary>
	/// ViewManager reports line rendering time with Information.
	/// </summary>
	Information = 0,
	Warning = 1,
	Critical = 2,
	Undo = 3,
	Advance = 4,
	Save = 5,
	Open = 6,
}

[Serializable]
public enum ModifierKey
{
	Control = 0,
	Alt = 1,
	Command = 2,
	Shift = 3,
	Enter = 4,
	Delete = 5,
	None = 6,
}

[Serializable]
public enum ModifierType
{
	Invert = 0,
	Clamp = 1,
	Banking = 2,
	Multiplier = 3,
	Smooth = 4,
}

public enum MoveType
{
	In = 0,
	Out = 1,
	Translate = 2,
}

public enum NetworkMessageType
{
	ScaleChange = 0,
	RecordingStateChange = 1,
	Message = 2,
	Value = 3,
	Position = 4,
	WorldSpace = 5,
}

public enum OverlayType
{
	Start = 0,
	End = 1,
	Split = 2,
	Cover = 3,
	None = 4,
}

public enum RecordingState
{
	Start = 0,
	Stop = 1,
	Cancel = 2,
}

[Serializable]
public enum Resolution
{
	HD720 = 0,
	HD = 1,
	UHD = 2,
	Unknown = 3,
}

public enum Rigging
{
	MultipleParentedObjects = 0,
	SingleObject = 1,
}

public enum RotationSequence
{
	/// <summary>
	/// Twelve orders in all: six use three distinct axes, and six repeat the first axis as the
	/// last.
	/// </summary>
	ZYX = 0,
	ZYZ = 1,
	ZXY = 2,
	ZXZ = 3,
	YXZ = 4,
	YXY = 5,
	YZX = 6,
	YZY = 7,
	XYZ = 8,
	XYX = 9,
	XZY = 10,
	XZX = 11,
}

public enum SequenceRebuild
{
	DropItems = 0,
	SequenceItems = 1,
	AllItems = 2,
}

public enum SequenceTool
{
	Pointer = 0,
	Hand = 1,
	Slice = 2,
	Stretch = 3,
}

public enum Shape
{
	Circle = 0,
	SinCurve = 1,
	ArchimedeanSpiral = 2,
}

[Serializable]
public enum SourceDevice
{
	Mouse = 0,
	Pen = 1,
	VR = 2,
	Camera = 3,
}

[Serializable]
public enum SourceDimension
{
	Value = 0,
	Position2D = 1,
	Position3D = 2,
	Rotation3D = 3,
	Scale3D = 4,
	FieldOfView = 5,
}

public enum ValidationResult
{
	/// <summary>
	/// Zero is the valid result; each other value names a separate failure.
	/// </summary>
	ValidationResult_Valid = 0,
	ValidationResult_CannotOpenFile = 1,
	ValidationResult_CannotOpenForWrite = 2,
	ValidationResult_MissingData = 3,
	ValidationResult_NotActive = 4,
	ValidationResult_Expired = 5,
	ValidationResult_InvalidSignature = 6,
	ValidationResult_InvalidProgramCode = 7,
	ValidationResult_InvalidVersion = 8,
	ValidationResult_InvalidHardwareID = 9,
}
