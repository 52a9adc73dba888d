/*
 * Watches Animator parameters and layer weights on every physics step and switches on named event
 * layers when configured comparisons hold. At Start the controller turns its serialized configs
 * into private link objects, one per standalone link and one per conjunction condition.
 * FixedUpdate then calls Update on each link, which reads the live Animator value, compares it
 * with a threshold parsed once up front, and stores the result. A link activates its layer through
 * AnimationEventLayer only when its result flips from false to true, and conjunction links also
 * need every sibling in their shared Dependencies array to be satisfied at that moment. Nothing
 * here ever sets a layer inactive.
 */
namespace Character.Animation.EventFilter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using UnityEngine;

    public class EventLayerController : MonoBehaviour
    {
        [SerializeField]
        private AnimationParameterLinkConfig[] _animationParameterLinks;
        private Animator _animator;

        /// <summary>
        /// Built once in Start and walked in order on every FixedUpdate.
        /// </summary>
        private AnimationParameterLinkObject[] _parameterLinkObjects;
        public AnimationParameterLinkConfig[] AnimationParameterLinks
        {
            get
            {
                return _animationParameterLinks;
            }
        }
        void Awake()
        {
            // Searches this GameObject and its children, and the first Animator found is handed to
            // every link object built in Start.
            _animator = GetComponentInChildren<Animator>();
        }

        void Start()
        {
            // This query is deferred, so standalone links are only created at the ToArray call in
            // Start, and each uses the event layer name from its own description.
            IEnumerable<AnimationParameterLinkObject> links =
                _animationParameterLinks.SelectMany(
                    pl => pl.StandaloneLinks.Select(sl => new AnimationParameterLinkObject(sl, _animator, gameObject)));

            foreach (AnimationParameterLinkConfig standaloneLink in _animationParameterLinks)
            {
                foreach (AnimationParameterLinkConjunction conjunction in standaloneLink.LinkConjunctions)
                {
                    // ToArray is needed so that the objects placed in Dependencies are the same
                    // instances that end up in the links list. A deferred query would build fresh
                    // objects on each enumeration, and those would have no dependencies set.
                    AnimationParameterLinkObject[] conjunctionLinks =
                        conjunction.Conditions.Select(
                            sl =>
                            new AnimationParameterLinkObject(
                                sl, conjunction.EventLayerName, _animator, gameObject)).ToArray();

                    foreach (AnimationParameterLinkObject animationParameterLinkObject in conjunctionLinks)
                    {
                        // Every condition gets the whole group, itself included. If A is Speed >
                        // 0.5 and B is Grounded == true, and A becomes true first, A stops at B.
                        // When B later becomes true, B sees A still true and activates the layer.
                        animationParameterLinkObject.Dependencies = conjunctionLinks;
                    }

                    // Conditions from earlier configs come first in the final array. Within one
                    // FixedUpdate, a sibling updated later is therefore still holding its result
                    // from the previous step.
                    links = links.Concat(conjunctionLinks);
                }
            }

            _parameterLinkObjects = links.ToArray();
        }

        void FixedUpdate()
        {
            UpdateLayerActivators();
        }

        void OnDestroy()
        {
            _parameterLinkObjects = null;
        }

        private void UpdateLayerActivators()
        {
            foreach (AnimationParameterLinkObject parameterLinkObject in _parameterLinkObjects)
            {
                parameterLinkObject.Update();
            }  
        }

        /// <summary>
        /// Holds one comparison: the Animator value to read, the operator, the parsed threshold,
        /// and the event layer to switch on.
        /// </summary>
        private class AnimationParameterLinkObject
        {
            private float _fValue;
            /// <summary>
            /// For AnimationLayer links this holds the Animator layer index rather than a
            /// threshold.
            /// </summary>
            private int _iValue;
            private bool _bValue;
            private ValueType _valueType;

            private ComparisonType _activatesWhen;
            private string _animationEventLayerName;
            private string _animationParameterName;

            private Animator _animator;
            private readonly GameObject _gameObject;

            /// <summary>
            /// Null for standalone links, which then activate on their own result alone.
            /// </summary>
            public AnimationParameterLinkObject[] Dependencies;

            /// <summary>
            /// Starts false, so the first satisfied reading counts as a transition.
            /// </summary>
            private bool _conditionsSatisfied;

            public AnimationParameterLinkObject(AnimationParameterLink description, Animator characterAnimator,
                                                GameObject gameObject)
            {
                _gameObject = gameObject;
                InitWith(
                    description.ActivatesWhen,
                    description.AnimationParameterType,
                    description.Value,
                    description.AnimationParameterName,
                    description.EventLayerName,
                    characterAnimator);
            }

            public AnimationParameterLinkObject(ConjunctionCondition description, string animationEventLayerName,
                                                Animator characterAnimator, GameObject gameObject)
            {
                _gameObject = gameObject;
                InitWith(
                    description.ActivatesWhen,
                    description.AnimationParameterType,
                    description.Value,
                    description.AnimationParameterName,
                    animationEventLayerName,
                    characterAnimator);
            }

            /// <summary>
            /// Parsing happens once here instead of on every update. A malformed value string
            /// throws during Start.
            /// </summary>
            private void InitWith(ComparisonType comparisonType, ValueType valueType, string value, string animationParameterName,
                                string animationEventLayerName, Animator animator)
            {
                _activatesWhen = comparisonType;
                _animationEventLayerName = animationEventLayerName;
                _animationParameterName = animationParameterName;
                _animator = animator;

                _valueType = valueType;
                switch (valueType)
                {
                    case ValueType.Float:
                        // Invariant culture means "0.5" parses the same way under any system
                        // locale.
                        _fValue = float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                        break;
                    case ValueType.Int:
                        _iValue = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                        break;
                    case ValueType.Bool:
                        // bool.Parse accepts "true" or "false" in any letter case.
                        _bValue = bool.Parse(value);
                        break;
                    // Here the parameter name is treated as an Animator layer name. If no layer
                    // has that name, index 0 is used, and the value string is read as a weight
                    // threshold for that layer.
                    case ValueType.AnimationLayer:
                        _iValue = 0;
                        for (int layerIndex = 0; layerIndex < animator.layerCount; layerIndex++)
                        {
                            if (animator.GetLayerName(layerIndex) == animationParameterName)
                            {
                                _iValue = layerIndex;
                                break;
                            }
                        }
                        _fValue = float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                        break;
                }
            }

            /// <summary>
            /// Picks the Animator getter that matches the type chosen at construction. Each branch
            /// ends in the setter, so a reading only has an effect when the result changes.
            /// </summary>
            public void Update()
            {
                switch (_valueType)
                {
                    case ValueType.Float:
                        OnFValueChanged(_animator.GetFloat(_animationParameterName));
                        break;
                    case ValueType.Int:
                        OnIValueChanged(_animator.GetInteger(_animationParameterName));
                        break;
                    case ValueType.Bool:
                        OnBValueChanged(_animator.GetBool(_animationParameterName));
                        break;
                    case ValueType.AnimationLayer:
                        // A layer weight is compared as a float against the parsed threshold.
                        OnFValueChanged(_animator.GetLayerWeight(_iValue));
                        break;
                }
            }

            public bool ConditionsSatisfied
            {
                get
                {
                    return _conditionsSatisfied;
                }
                private set
                {
                    // Skipping unchanged results makes activation fire once per false-to-true
                    // edge, not on every step the condition stays true.
                    if (_conditionsSatisfied == value)
                    {
                        return;
                    }
                    _conditionsSatisfied = value;

                    // Turning false only records the new state. It clears no layer and does not
                    // notify siblings.
                    if (_conditionsSatisfied)
                    {
                        if (Dependencies != null)
                        {
                            for (int i = 0; i < Dependencies.Length; i++)
                            {
                                // If any sibling is unsatisfied, this link does not activate the
                                // layer. Activation waits until the last member of the group turns
                                // true.
                                if (!Dependencies[i].ConditionsSatisfied)
                                {
                                    return;
                                }
                            }
                        }
                        // Repeated activations can happen if the group drops and then rises again.
                        AnimationEventLayer.Get(_gameObject).SetActiveLayer(_animationEventLayerName, true);
                    }
                }
            }

            private void OnFValueChanged(float value)
            {
                switch (_activatesWhen)
                {
                    case ComparisonType.EqualTo:
                        // This is exact float equality, so a value that never lands exactly on the
                        // threshold never satisfies EqualTo.
                        ConditionsSatisfied = value == _fValue;
                        break;
                    case ComparisonType.GreaterThan:
                        ConditionsSatisfied = value > _fValue;
                        break;
                    case ComparisonType.GreaterThanOrEqualTo:
                        ConditionsSatisfied = value >= _fValue;
                        break;
                    case ComparisonType.LessThan:
                        ConditionsSatisfied = value < _fValue;
                        break;
                    case ComparisonType.LessThanOrEqualTo:
                        ConditionsSatisfied = value <= _fValue;
                        break;
                    case ComparisonType.NotEqualTo:
                        ConditionsSatisfied = (value != _fValue);
                        break;
                }
            }

            private void OnIValueChanged(int value)
            {
                switch (_activatesWhen)
                {
                    case ComparisonType.EqualTo:
                        ConditionsSatisfied = value == _iValue;
                        break;
                    case ComparisonType.GreaterThan:
                        ConditionsSatisfied = value > _iValue;
                        break;
                    case ComparisonType.GreaterThanOrEqualTo:
                        ConditionsSatisfied = value >= _iValue;
                        break;
                    case ComparisonType.LessThan:
                        ConditionsSatisfied = value < _iValue;
                        break;
                    case ComparisonType.LessThanOrEqualTo:
                        ConditionsSatisfied = value <= _iValue;
                        break;
                    case ComparisonType.NotEqualTo:
                        ConditionsSatisfied = (value != _iValue);
                        break;
                }
            }

            /// <summary>
            /// A bool has no ordering, so every operator except NotEqualTo is treated as a plain
            /// match against the parsed value.
            /// </summary>
            private void OnBValueChanged(bool value)
            {
                switch (_activatesWhen)
                {
                    case ComparisonType.EqualTo:
                    case ComparisonType.LessThanOrEqualTo:
                    case ComparisonType.LessThan:
                    case ComparisonType.GreaterThanOrEqualTo:
                    case ComparisonType.GreaterThan:
                        ConditionsSatisfied = value == _bValue;
                        break;
                    case ComparisonType.NotEqualTo:
                        ConditionsSatisfied = (value != _bValue);
                        break;
                }
            }
        }
    }
}
