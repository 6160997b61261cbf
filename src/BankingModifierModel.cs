using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

/// <summary>
/// A modifier with an on flag and a banking amount.
/// </summary>
[Serializable]
public class BankingModifierModel : ModifierModel {
	
	[JsonConstructor]
	BankingModifierModel() {
		ModifierType = ModifierType.Banking;
	}
	
	public BankingModifierModel(float banking) : this() {
		_propertyList = new List<ModifierProperty>();
		_propertyList.Add(new ModifierProperty("IsEnabled", true));
		_propertyList.Add(new ModifierProperty("Banking", banking));
	}
	
	// Interface
	public override ModifierModel Clone() {
		return new BankingModifierModel {
			PropertyList = PropertyList.Select(x => x.Clone()).ToList()
		};
	}
	
	/// <summary>
	/// When enabled, returns a new list with the same values and times; the banking amount is not
	/// read here.
	/// </summary>
	public override List<ValueTime> Modify(List<ValueTime> valueTimeList) {
		bool isEnabled = GetBoolProperty("IsEnabled");
		if (isEnabled) {
			List<ValueTime> modifiedValueTimeList = new List<ValueTime>();
			for (int i = 0; i < valueTimeList.Count; i++) {
				float value = valueTimeList[i].Value;
				float time = valueTimeList[i].Time;
				modifiedValueTimeList.Add(new ValueTime(value, time));
			}
			return modifiedValueTimeList;
		}
		// When disabled, the input list itself is returned.
		return valueTimeList;
	}
	/// <summary>
	/// When enabled, rolls each sample's Rotation.z into the turn by the change of heading, in the
	/// XY plane, from the way into it to the way out of it, times Banking / 100. A straight path,
	/// a standing sample or the end samples get no roll.
	/// </summary>
	public override List<TransformTime> Modify(List<TransformTime> transformTimeList) {
		bool isEnabled = GetBoolProperty("IsEnabled");
		if (isEnabled) {
			float banking = GetFloatProperty("Banking") / 100f;
			List<TransformTime> modifiedTransformTimeList = new List<TransformTime>();
			for (int i = 0; i < transformTimeList.Count; i++) {
				TransformObject transform = transformTimeList[i].Transform;
				Vector3 rotation = transform.Rotation;
				// Headings are taken over a few samples each side, so a path sampled coarser than
				// the cache still turns smoothly.
				Vector2 before = transform.Position - transformTimeList[Math.Max(i - 5, 0)].Transform.Position;
				Vector2 after = transformTimeList[Math.Min(i + 5, transformTimeList.Count - 1)].Transform.Position - transform.Position;
				if (before != Vector2.zero && after != Vector2.zero) {
					float turn = Mathf.DeltaAngle(Mathf.Atan2(before.y, before.x) * Mathf.Rad2Deg, Mathf.Atan2(after.y, after.x) * Mathf.Rad2Deg);
					rotation.z += turn * banking;
				}
				modifiedTransformTimeList.Add(new TransformTime(new TransformObject(transform.Position, rotation, transform.Scale, transform.FieldOfView), transformTimeList[i].Time));
			}
			return modifiedTransformTimeList;
		}
		return transformTimeList;
	}
}
