/*
 * Scales each value in a value-time list by a factor read from the property list and keeps the
 * times. It returns the input unchanged when disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Multiplies each value by Multiplier.
/// </summary>
[Serializable]
public class MultiplierModifierModel : ModifierModel {
	
	[JsonConstructor]
	MultiplierModifierModel() {
		ModifierType = ModifierType.Multiplier;
	}
	
	public MultiplierModifierModel(float multiplier) : this() {
		_propertyList = new List<ModifierProperty>();
		_propertyList.Add(new ModifierProperty("IsEnabled", true));
		_propertyList.Add(new ModifierProperty("Multiplier", multiplier));
	}
	
	// Interface
	public override ModifierModel Clone() {
		return new MultiplierModifierModel {
			PropertyList = PropertyList.Select(x => x.Clone()).ToList()
		};
	}
	
	public override List<ValueTime> Modify(List<ValueTime> valueTimeList) {
		if (GetBoolProperty("IsEnabled")) {
			float multiplier = GetFloatProperty("Multiplier");
			// With multiplier 0.5, a value of 4 becomes 2. A multiplier of 0 sets every value to
			// zero.
			return valueTimeList.Select(x => new ValueTime(x.Value * multiplier, x.Time)).ToList();
		}
		// When disabled, the input list itself is returned, not a copy.
		return valueTimeList;
	}
}
