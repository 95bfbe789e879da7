// Stand-in for the host's PaintDotNet.PropertySystem namespace: typed properties with their
// defaults and ranges, the collection an effect's token holds, and the rules that bind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PaintDotNet.PropertySystem
{
    public abstract class Property : ICloneable
    {
        private readonly string name;
        private readonly object defaultValue;
        private object value;
        private bool readOnly;

        protected Property(object name, object defaultValue, bool readOnly)
        {
            this.name = name.ToString();
            this.defaultValue = defaultValue;
            this.value = defaultValue;
            this.readOnly = readOnly;
        }

        public string Name { get { return name; } }
        public abstract Type ValueType { get; }
        public object DefaultValue { get { return defaultValue; } }

        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                if (ReadOnlyChanged != null) ReadOnlyChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler ValueChanged;
        public event EventHandler ReadOnlyChanged;

        /// <summary>Setting a value outside the property's range throws, as the host's does.</summary>
        public object Value
        {
            get { return value; }
            set
            {
                object coerced = Validate(value);
                if (Equals(coerced, this.value)) return;
                this.value = coerced;
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
            }
        }

        protected virtual object Validate(object newValue)
        {
            return newValue;
        }

        /// <summary>Parses a text (the start's Name=Value) into this property's value.</summary>
        public virtual object ParseValue(string text)
        {
            return Convert.ChangeType(text, ValueType, CultureInfo.InvariantCulture);
        }

        public abstract Property Clone();

        object ICloneable.Clone()
        {
            return Clone();
        }

        protected Property CopyStateTo(Property copy)
        {
            copy.value = value;
            copy.readOnly = readOnly;
            return copy;
        }
    }

    public abstract class Property<T> : Property
    {
        protected Property(object name, T defaultValue, bool readOnly)
            : base(name, defaultValue, readOnly)
        {
        }

        public override Type ValueType { get { return typeof(T); } }

        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }

        public new T DefaultValue { get { return (T)base.DefaultValue; } }
    }

    /// <summary>A number between MinValue and MaxValue.</summary>
    public abstract class ScalarProperty<T> : Property<T>
        where T : struct, IComparable<T>
    {
        private readonly T minValue;
        private readonly T maxValue;

        protected ScalarProperty(object name, T defaultValue, T minValue, T maxValue, bool readOnly)
            : base(name, defaultValue, readOnly)
        {
            if (minValue.CompareTo(maxValue) > 0) throw new ArgumentOutOfRangeException("minValue", "minValue > maxValue");
            if (defaultValue.CompareTo(minValue) < 0 || defaultValue.CompareTo(maxValue) > 0)
            {
                throw new ArgumentOutOfRangeException("defaultValue", defaultValue + " is not in [" + minValue + ", " + maxValue + "]");
            }
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public T MinValue { get { return minValue; } }
        public T MaxValue { get { return maxValue; } }

        protected override object Validate(object newValue)
        {
            T v = (T)Convert.ChangeType(newValue, typeof(T), CultureInfo.InvariantCulture);
            if (v.CompareTo(minValue) < 0 || v.CompareTo(maxValue) > 0)
            {
                throw new ArgumentOutOfRangeException("value", v + " is not in [" + minValue + ", " + maxValue + "] for " + Name);
            }
            return v;
        }
    }

    public sealed class Int32Property : ScalarProperty<int>
    {
        public Int32Property(object name)
            : this(name, 0)
        {
        }

        public Int32Property(object name, int defaultValue)
            : this(name, defaultValue, int.MinValue, int.MaxValue)
        {
        }

        public Int32Property(object name, int defaultValue, int minValue, int maxValue)
            : this(name, defaultValue, minValue, maxValue, false)
        {
        }

        public Int32Property(object name, int defaultValue, int minValue, int maxValue, bool readOnly)
            : base(name, defaultValue, minValue, maxValue, readOnly)
        {
        }

        /// <summary>Takes decimal or #RRGGBB / 0x hexadecimal (for colour properties).</summary>
        public override object ParseValue(string text)
        {
            if (text.StartsWith("#")) return int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return int.Parse(text, CultureInfo.InvariantCulture);
        }

        public override Property Clone()
        {
            return CopyStateTo(new Int32Property(Name, DefaultValue, MinValue, MaxValue, false));
        }
    }

    public sealed class DoubleProperty : ScalarProperty<double>
    {
        public DoubleProperty(object name)
            : this(name, 0)
        {
        }

        public DoubleProperty(object name, double defaultValue)
            : this(name, defaultValue, double.MinValue, double.MaxValue)
        {
        }

        public DoubleProperty(object name, double defaultValue, double minValue, double maxValue)
            : this(name, defaultValue, minValue, maxValue, false)
        {
        }

        public DoubleProperty(object name, double defaultValue, double minValue, double maxValue, bool readOnly)
            : base(name, defaultValue, minValue, maxValue, readOnly)
        {
        }

        public override Property Clone()
        {
            return CopyStateTo(new DoubleProperty(Name, DefaultValue, MinValue, MaxValue, false));
        }
    }

    public sealed class BooleanProperty : Property<bool>
    {
        public BooleanProperty(object name)
            : this(name, false)
        {
        }

        public BooleanProperty(object name, bool defaultValue)
            : this(name, defaultValue, false)
        {
        }

        public BooleanProperty(object name, bool defaultValue, bool readOnly)
            : base(name, defaultValue, readOnly)
        {
        }

        public override Property Clone()
        {
            return CopyStateTo(new BooleanProperty(Name, DefaultValue, false));
        }
    }

    public sealed class StringProperty : Property<string>
    {
        private readonly int maxLength;

        public StringProperty(object name)
            : this(name, string.Empty)
        {
        }

        public StringProperty(object name, string defaultValue)
            : this(name, defaultValue, 32767)
        {
        }

        public StringProperty(object name, string defaultValue, int maxLength)
            : this(name, defaultValue, maxLength, false)
        {
        }

        public StringProperty(object name, string defaultValue, int maxLength, bool readOnly)
            : base(name, defaultValue, readOnly)
        {
            this.maxLength = maxLength;
        }

        public int MaxLength { get { return maxLength; } }

        protected override object Validate(object newValue)
        {
            string s = (string)newValue ?? string.Empty;
            if (s.Length > maxLength) throw new ArgumentOutOfRangeException("value", "longer than " + maxLength + " for " + Name);
            return s;
        }

        public override Property Clone()
        {
            return CopyStateTo(new StringProperty(Name, DefaultValue, maxLength, false));
        }
    }

    /// <summary>A choice among a fixed list of values (often an enum's).</summary>
    public sealed class StaticListChoiceProperty : Property<object>
    {
        private readonly object[] valueChoices;

        public StaticListChoiceProperty(object name, object[] valueChoices)
            : this(name, valueChoices, 0)
        {
        }

        public StaticListChoiceProperty(object name, object[] valueChoices, int defaultChoiceIndex)
            : this(name, valueChoices, defaultChoiceIndex, false)
        {
        }

        public StaticListChoiceProperty(object name, object[] valueChoices, int defaultChoiceIndex, bool readOnly)
            : base(name, valueChoices[defaultChoiceIndex], readOnly)
        {
            this.valueChoices = (object[])valueChoices.Clone();
        }

        public object[] ValueChoices { get { return (object[])valueChoices.Clone(); } }

        /// <summary>A property for each value of an enum, defaulting to the given one.</summary>
        public static StaticListChoiceProperty CreateForEnum<TEnum>(object propertyName, TEnum defaultValue, bool readOnly)
            where TEnum : struct
        {
            object[] values = Enum.GetValues(typeof(TEnum)).Cast<object>().ToArray();
            return new StaticListChoiceProperty(propertyName, values, Array.IndexOf(values, defaultValue), readOnly);
        }

        protected override object Validate(object newValue)
        {
            foreach (object choice in valueChoices)
            {
                if (Equals(choice, newValue)) return choice;
            }
            throw new ArgumentOutOfRangeException("value", newValue + " is not one of the choices of " + Name);
        }

        /// <summary>Takes a choice by its text, or by its index in the list.</summary>
        public override object ParseValue(string text)
        {
            foreach (object choice in valueChoices)
            {
                if (string.Equals(choice.ToString(), text, StringComparison.OrdinalIgnoreCase)) return choice;
            }
            int index;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < valueChoices.Length)
            {
                return valueChoices[index];
            }
            throw new ArgumentOutOfRangeException("value", text + " is not one of the choices of " + Name);
        }

        public override Property Clone()
        {
            return CopyStateTo(new StaticListChoiceProperty(Name, valueChoices, Array.IndexOf(valueChoices, DefaultValue), false));
        }
    }

    /// <summary>A 2D value, each component in its own range.</summary>
    public abstract class VectorProperty<T> : Property<Pair<T, T>>
        where T : struct, IComparable<T>
    {
        private readonly Pair<T, T> minValues;
        private readonly Pair<T, T> maxValues;

        protected VectorProperty(object name, Pair<T, T> defaultValues, Pair<T, T> minValues, Pair<T, T> maxValues, bool readOnly)
            : base(name, defaultValues, readOnly)
        {
            this.minValues = minValues;
            this.maxValues = maxValues;
        }

        public T ValueX { get { return Value.First; } set { Value = Pair.Create(value, ValueY); } }
        public T ValueY { get { return Value.Second; } set { Value = Pair.Create(ValueX, value); } }
        public T DefaultValueX { get { return DefaultValue.First; } }
        public T DefaultValueY { get { return DefaultValue.Second; } }
        public T MinValueX { get { return minValues.First; } }
        public T MinValueY { get { return minValues.Second; } }
        public T MaxValueX { get { return maxValues.First; } }
        public T MaxValueY { get { return maxValues.Second; } }
        public Pair<T, T> MinValue { get { return minValues; } }
        public Pair<T, T> MaxValue { get { return maxValues; } }

        protected override object Validate(object newValue)
        {
            Pair<T, T> v = (Pair<T, T>)newValue;
            if (v.First.CompareTo(minValues.First) < 0 || v.First.CompareTo(maxValues.First) > 0
                || v.Second.CompareTo(minValues.Second) < 0 || v.Second.CompareTo(maxValues.Second) > 0)
            {
                throw new ArgumentOutOfRangeException("value", v + " is out of range for " + Name);
            }
            return v;
        }

        /// <summary>Takes "x,y".</summary>
        public override object ParseValue(string text)
        {
            string[] parts = text.Split(',');
            return Pair.Create((T)Convert.ChangeType(parts[0], typeof(T), CultureInfo.InvariantCulture),
                (T)Convert.ChangeType(parts[1], typeof(T), CultureInfo.InvariantCulture));
        }
    }

    public sealed class DoubleVectorProperty : VectorProperty<double>
    {
        public DoubleVectorProperty(object name, Pair<double, double> defaultValues, Pair<double, double> minValues, Pair<double, double> maxValues)
            : this(name, defaultValues, minValues, maxValues, false)
        {
        }

        public DoubleVectorProperty(object name, Pair<double, double> defaultValues, Pair<double, double> minValues, Pair<double, double> maxValues, bool readOnly)
            : base(name, defaultValues, minValues, maxValues, readOnly)
        {
        }

        public override Property Clone()
        {
            return CopyStateTo(new DoubleVectorProperty(Name, DefaultValue, MinValue, MaxValue, false));
        }
    }

    /// <summary>A rule that ties properties of a collection together.</summary>
    public abstract class PropertyCollectionRule : ICloneable
    {
        private PropertyCollection owner;

        protected PropertyCollection Owner { get { return owner; } }

        internal void Initialize(PropertyCollection owner)
        {
            this.owner = owner;
            OnInitialized();
        }

        protected abstract void OnInitialized();

        public abstract PropertyCollectionRule Clone();

        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    /// <summary>Makes the target read-only while the source boolean is true (false if inverse).</summary>
    public sealed class ReadOnlyBoundToBooleanRule : PropertyCollectionRule
    {
        private readonly string targetPropertyName;
        private readonly string sourcePropertyName;
        private readonly bool inverse;

        public ReadOnlyBoundToBooleanRule(object targetPropertyName, object sourcePropertyName, bool inverse)
        {
            this.targetPropertyName = targetPropertyName.ToString();
            this.sourcePropertyName = sourcePropertyName.ToString();
            this.inverse = inverse;
        }

        protected override void OnInitialized()
        {
            Property source = Owner[sourcePropertyName];
            source.ValueChanged += delegate { Sync(); };
            Sync();
        }

        private void Sync()
        {
            Owner[targetPropertyName].ReadOnly = (bool)Owner[sourcePropertyName].Value ^ inverse;
        }

        public override PropertyCollectionRule Clone()
        {
            return new ReadOnlyBoundToBooleanRule(targetPropertyName, sourcePropertyName, inverse);
        }
    }

    /// <summary>Makes the target read-only while the source has one of the values (none of them if inverse).</summary>
    public sealed class ReadOnlyBoundToValueRule<TValue, TProperty> : PropertyCollectionRule
        where TProperty : Property
    {
        private readonly string targetPropertyName;
        private readonly string sourcePropertyName;
        private readonly TValue[] values;
        private readonly bool inverse;

        public ReadOnlyBoundToValueRule(object targetPropertyName, object sourcePropertyName, TValue value, bool inverse)
            : this(targetPropertyName, sourcePropertyName, new TValue[] { value }, inverse)
        {
        }

        public ReadOnlyBoundToValueRule(object targetPropertyName, object sourcePropertyName, TValue[] values, bool inverse)
        {
            this.targetPropertyName = targetPropertyName.ToString();
            this.sourcePropertyName = sourcePropertyName.ToString();
            this.values = (TValue[])values.Clone();
            this.inverse = inverse;
        }

        protected override void OnInitialized()
        {
            Owner[sourcePropertyName].ValueChanged += delegate { Sync(); };
            Sync();
        }

        private void Sync()
        {
            object current = Owner[sourcePropertyName].Value;
            bool match = values.Any(v => Equals(v, current));
            Owner[targetPropertyName].ReadOnly = match ^ inverse;
        }

        public override PropertyCollectionRule Clone()
        {
            return new ReadOnlyBoundToValueRule<TValue, TProperty>(targetPropertyName, sourcePropertyName, values, inverse);
        }
    }

    /// <summary>Keeps min &lt;= max: moving one past the other moves the other with it.</summary>
    public sealed class SoftMutuallyBoundMinMaxRule<TValue, TProperty> : PropertyCollectionRule
        where TValue : struct, IComparable<TValue>
        where TProperty : ScalarProperty<TValue>
    {
        private readonly string minPropertyName;
        private readonly string maxPropertyName;

        public SoftMutuallyBoundMinMaxRule(object minPropertyName, object maxPropertyName)
        {
            this.minPropertyName = minPropertyName.ToString();
            this.maxPropertyName = maxPropertyName.ToString();
        }

        protected override void OnInitialized()
        {
            Property min = Owner[minPropertyName], max = Owner[maxPropertyName];
            min.ValueChanged += delegate { if (((TValue)min.Value).CompareTo((TValue)max.Value) > 0) max.Value = min.Value; };
            max.ValueChanged += delegate { if (((TValue)max.Value).CompareTo((TValue)min.Value) < 0) min.Value = max.Value; };
        }

        public override PropertyCollectionRule Clone()
        {
            return new SoftMutuallyBoundMinMaxRule<TValue, TProperty>(minPropertyName, maxPropertyName);
        }
    }

    /// <summary>While the source boolean is true (false if inverse), the targets share one value.</summary>
    public sealed class LinkValuesBasedOnBooleanRule<TValue, TProperty> : PropertyCollectionRule
        where TProperty : Property<TValue>
    {
        private readonly string[] targetPropertyNames;
        private readonly string sourcePropertyName;
        private readonly bool inverse;
        private bool syncing;

        public LinkValuesBasedOnBooleanRule(object[] targetPropertyNames, object sourcePropertyName, bool inverse)
        {
            this.targetPropertyNames = targetPropertyNames.Select(n => n.ToString()).ToArray();
            this.sourcePropertyName = sourcePropertyName.ToString();
            this.inverse = inverse;
        }

        protected override void OnInitialized()
        {
            foreach (string name in targetPropertyNames)
            {
                Property target = Owner[name];
                target.ValueChanged += delegate { Link(target); };
            }
        }

        private void Link(Property changed)
        {
            if (syncing || !((bool)Owner[sourcePropertyName].Value ^ inverse)) return;
            syncing = true;
            try
            {
                foreach (string name in targetPropertyNames) Owner[name].Value = changed.Value;
            }
            finally
            {
                syncing = false;
            }
        }

        public override PropertyCollectionRule Clone()
        {
            return new LinkValuesBasedOnBooleanRule<TValue, TProperty>(targetPropertyNames, sourcePropertyName, inverse);
        }
    }

    /// <summary>The named properties of a token, with the rules that bind them.</summary>
    public sealed class PropertyCollection : IEnumerable<Property>, ICloneable
    {
        private readonly List<Property> properties = new List<Property>();
        private readonly List<PropertyCollectionRule> rules = new List<PropertyCollectionRule>();

        public PropertyCollection(IEnumerable<Property> properties)
            : this(properties, new PropertyCollectionRule[0])
        {
        }

        public PropertyCollection(IEnumerable<Property> properties, IEnumerable<PropertyCollectionRule> rules)
        {
            foreach (Property p in properties)
            {
                if (this.properties.Any(q => q.Name == p.Name)) throw new ArgumentException("duplicate property " + p.Name);
                this.properties.Add(p.Clone());
            }
            foreach (PropertyCollectionRule rule in rules)
            {
                PropertyCollectionRule copy = rule.Clone();
                this.rules.Add(copy);
                copy.Initialize(this);
            }
        }

        public static PropertyCollection CreateEmpty()
        {
            return new PropertyCollection(new Property[0]);
        }

        public Property this[object propertyName]
        {
            get
            {
                string name = propertyName.ToString();
                foreach (Property p in properties)
                {
                    if (p.Name == name) return p;
                }
                throw new KeyNotFoundException("no property named " + name);
            }
        }

        public int Count { get { return properties.Count; } }
        public IEnumerable<Property> Properties { get { return properties; } }
        public IEnumerable<string> PropertyNames { get { return properties.Select(p => p.Name); } }
        public IEnumerable<PropertyCollectionRule> Rules { get { return rules; } }

        public Property GetProperty(object propertyName)
        {
            return this[propertyName];
        }

        public T GetProperty<T>(object propertyName)
            where T : Property
        {
            return (T)this[propertyName];
        }

        public bool Contains(object propertyName)
        {
            string name = propertyName.ToString();
            return properties.Any(p => p.Name == name);
        }

        public PropertyCollection Clone()
        {
            return new PropertyCollection(properties, rules);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
