/*
 * Holds one recipe entry in the forge's method grid. The name label is updated only when the
 * assigned method number changes, and the button is disabled while the entry is selected. Select
 * passes this entry to the nearest UIAssembleForge ancestor, which applies the method and sets the
 * selection flags.
 */
using UnityEngine;

public class UIMethod : MonoBehaviour {

    private Method _method;
    public UILabel methodName;
    public UIButton button;
    private bool _isSelected;

    public Method method {
        get {
            return _method;
        }
        set {
            // Assigning a method with the same methodNo keeps the stored instance and label.
            if (_method.methodNo != value.methodNo) {
                _method = value;

                methodName.text = _method.name;
            }
        }
    }

    public bool isSelected {
        get {
            return _isSelected;
        }
        set {
            _isSelected = value;

            if (_isSelected) {
                // A selected entry cannot be pressed again until another entry is chosen.
                button.isEnabled = false;
            } else {
                button.isEnabled = true;
            }
        }
    }

    public void Select()
    {
        GetComponentInParent<UIAssembleForge> ().SetMethod (this);
    }
}
