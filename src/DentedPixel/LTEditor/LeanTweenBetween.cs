using UnityEngine;
using DentedPixel.LTExamples;

namespace DentedPixel.LTEditor{
	/// <summary>
	/// Used to toggle between From To or To
	/// </summary>
	public enum LeanTweenBetween{
		/// <summary>
		/// Animation will be from point a to point b
		/// </summary>
		FromTo, 
		/// <summary>
		/// Animation will be from the current position to the point assigned
		/// </summary>
		To
	}
}
