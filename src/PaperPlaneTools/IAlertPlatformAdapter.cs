/*
 * Contract through which an alert is shown and dismissed, with a dismiss callback and named string
 * events.
 */
using System;
using UnityEngine;

namespace PaperPlaneTools
{

	public interface IAlertPlatformAdapter
	{
		void SetOnDismiss(Action action);
		void Show(Alert alert);
		void Dismiss();
		void HandleEvent(String name, String value);
	}
}
