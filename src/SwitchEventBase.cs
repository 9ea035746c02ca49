/*
 * Base for switches: it holds the activation flag that subclasses read and exposes the switch
 * colour, which is white without a SwitchColor. It sets the flag first, then raises OnActivate or
 * OnDeactivate, passing itself to listeners.
 */
using UnityEngine;

public abstract class SwitchEventBase : MonoBehaviour, IColoredObject
{
	public SwitchColor switchColor;

	protected bool isActivated;

    public Color Color => (switchColor != null) ? switchColor.color : Color.white;
    public bool IsActivated => isActivated;

	public delegate void SwitchEvent(SwitchEventBase seb);
	public event SwitchEvent OnActivate;
	public event SwitchEvent OnDeactivate;

    protected virtual void Activate()
	{
		isActivated = true;

		if(OnActivate != null) 
		{
			OnActivate(this);
		}
	}

	protected virtual void Deactivate()
	{
		isActivated = false;

		if(OnDeactivate != null)
		{
			OnDeactivate(this);
		}
	}
}
