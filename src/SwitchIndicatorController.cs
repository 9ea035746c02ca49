using UnityEngine;
using System.Collections.Generic;

public class SwitchIndicatorController : MonoBehaviour {
    private const int MAX_COLORS = 4;

    private bool isActive;
    public List<SwitchEventBase> switchList; //switchList containes all the switches on the level. Active is for the ones that are currently active
    private List<SwitchEventBase> activeSwitches;
    private SwitchIndicator[] indicators;
    private FaceFader faceFader;

    private void Awake() {
        indicators = GetComponentsInChildren<SwitchIndicator>();
        activeSwitches = new List<SwitchEventBase>(switchList.Capacity);
        faceFader = DIGUtil.FindParentWithTag(transform, "Cube Face").GetComponent<FaceFader>();
    }

    void OnEnable() {
        // Register all of the switches again!
        for (int i = 0; i < switchList.Count; i++) {
            RegisterEvents(switchList[i]);
        }

        // Register to ensure LEDs update only when the Face Fader button is activated
        if (faceFader != null) {
            faceFader.enabled = true;
            faceFader.OnIsUp += SetIndicatorStates;
            faceFader.OnIsDown += SetIndicatorStates;
        }

        // Trigger an immediate update
        SetIndicatorStates();
    }

    void OnDisable() {
        // Unregister all of the switches so we don't leak pointers
        for (int i = 0; i < switchList.Count; i++) {
            UnregisterEvents(switchList[i]);
        }

        // Unregister for LED updates from the Face Fader
        if (faceFader != null) {
            faceFader.OnIsUp -= SetIndicatorStates;
            faceFader.OnIsDown -= SetIndicatorStates;
        }
    }

    public void AddSwitch(SwitchEventBase seb) {
        if (switchList == null){
            switchList = new List<SwitchEventBase>();
        }

        if (seb == null || switchList.Contains(seb)) { return; }

        //first add the switch to the list
        switchList.Add(seb);
    }

    private void RegisterEvents(SwitchEventBase seb) {
        if (seb == null) { return; }

        // Register to change when a switch is activated or deactivated
        seb.OnActivate += OnActivate;

        // If we're already active, then light 'er up
        if (seb.IsActivated || isActive) {
            OnActivate(seb);
        } else {
            OnDeactivate(seb);
        }
    }

    private void UnregisterEvents(SwitchEventBase seb) {
        if (seb == null) { return; }

        // Unregister to avoid leaking pointers
        seb.OnActivate -= OnActivate;
    }

    private void OnActivate(SwitchEventBase seb) {
        if (!activeSwitches.Contains(seb)) {
            isActive = true;
            activeSwitches.Add(seb);
        }

        SetIndicatorStates();
    }

    private void OnDeactivate(SwitchEventBase seb) {
        activeSwitches.Remove(seb);

        SetIndicatorStates();
    }

    public void UpdateIndicators() {
        SetIndicatorStates();
    }

    private void SetIndicatorStates() {
        bool canShowActiveEffect = IsEnabled() && faceFader != null && faceFader.IsFaceUp && activeSwitches.Count > 0;
        bool useUniformEffects = activeSwitches.Count == 0 || MAX_COLORS % activeSwitches.Count == 0;

        for (int i = 0; i < indicators.Length; i++) {
            if (canShowActiveEffect) {
                int activeIndex = i % activeSwitches.Count;
                if (!useUniformEffects && activeIndex < i) {
                    indicators[i].Deactivate();
                } else {
                    indicators[i].Activate(activeSwitches[activeIndex].Color);
                }
            }  else if (!isActive) { // no switches have ever been activated
                indicators[i].Deactivate();
            }  else if (!IsEnabled() && isActive) { // at least one switch has been activated, and feature is disabled
                indicators[i].Deactivate();
            }
        }
    }

    private bool IsEnabled() {
        return PlayerGameState.HintsEnabled;
    }
}
