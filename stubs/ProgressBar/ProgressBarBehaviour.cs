// Stand-in for the ProgressBar asset's ProgressBarBehaviour: a bar whose filler (m_FillRect) is
// sized to a share of the bar's own width. SetFillerSizeAsPercentage moves the filler smoothly
// over the next frames (or at once when told not to, or when the bar is not running);
// SetFillerSize sets the filler's width at once.
using UnityEngine;

namespace ProgressBar
{
	public class ProgressBarBehaviour : MonoBehaviour
	{
		/// <summary>The filler whose width shows the value.</summary>
		public RectTransform m_FillRect;
		/// <summary>How fast a smooth change moves, in percent per second.</summary>
		public float m_TransitorySpeed = 200;

		private float percent;
		private float targetPercent;

		/// <summary>The percent (0..100) the bar shows now.</summary>
		public float Value { get { return percent; } }

		private float Width { get { return ((RectTransform)transform).rect.width; } }

		public void SetFillerSizeAsPercentage(float percentage, bool smooth = true)
		{
			targetPercent = Mathf.Clamp(percentage, 0, 100);
			if (!smooth || !isActiveAndEnabled) Show(targetPercent);
		}

		/// <summary>Sets the filler's width, in the bar's units, at once.</summary>
		public void SetFillerSize(float fillerSize)
		{
			float width = Width;
			targetPercent = width > 0 ? Mathf.Clamp(fillerSize / width * 100, 0, 100) : 0;
			Show(targetPercent);
		}

		void Update()
		{
			if (percent == targetPercent) return;
			float step = m_TransitorySpeed * Time.deltaTime;
			Show(Mathf.Abs(targetPercent - percent) <= step ? targetPercent : percent + (targetPercent > percent ? step : -step));
		}

		private void Show(float value)
		{
			percent = value;
			if (m_FillRect != null)
				m_FillRect.sizeDelta = new Vector2(Width * percent / 100, m_FillRect.sizeDelta.y);
		}
	}
}
