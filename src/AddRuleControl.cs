/*
 * Declares only fields for a component: a type number, a dropdown, a label, a prefab, a
 * RuleControl and a listening flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddRuleControl : MonoBehaviour
{
    public int type;

    private Dropdown dropdown;
    private Text label;

    private GameObject ruleDrawPrefab;

    private RuleControl ruleControl;
    private bool isListen;
}
