using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Exponential smoothing: Smooth 1 leaves the curve as it is, smaller values smooth more.
/// </summary>
[Serializable]
public class SmoothModifierModel : ModifierModel {
	
	[JsonConstructor]
	SmoothModifierModel() {
		ModifierType = ModifierType.Smooth;
	}
	
	public SmoothModifierModel(float smooth) : this() {
		_propertyList = new List<ModifierProperty>();
		_propertyList.Add(new ModifierProperty("IsEnabled", true));
		_propertyList.Add(new ModifierProperty("Smooth", smooth));
	}
	
	// Interface
	public override ModifierModel Clone() {
		return new SmoothModifierModel {
			PropertyList = PropertyList.Select(x => x.Clone()).ToList()
		};
	}
	
	public override List<ValueTime> Modify(List<ValueTime> valueTimeList) {
		if (GetBoolProperty("IsEnabled")) {
			float smooth = GetFloatProperty("Smooth");
			List<ValueTime> modifiedValueTimeList = new List<ValueTime>();
			for (int i = 0; i < valueTimeList.Count; i++) {
				float value = valueTimeList[i].Value;
				if (i > 0) {
					// Each value moves from the previous smoothed value by the Smooth fraction.
					float previous = modifiedValueTimeList[i - 1].Value;
					value = previous + (value - previous) * smooth;
				}
				modifiedValueTimeList.Add(new ValueTime(value, valueTimeList[i].Time));
			}
			return modifiedValueTimeList;
		}
		// When disabled, the input list itself is returned.
		return valueTimeList;
	}
}
