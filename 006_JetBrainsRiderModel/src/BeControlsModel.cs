using System.Collections.Generic;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;

// The IDE's UI automation models that backend components build their controls from: labels, text
// boxes, grids of controls, and the run history timeline.
namespace JetBrains.Rider.Model.UIAutomation {
public enum ControlVisibility { VISIBLE, HIDDEN, COLLAPSED }
public enum BeSizingType { Fit, Fill, MULTIPLE_CONTROLS }
[System.Flags] public enum BeAlignment { Left = 1, Right = 2, Center = 4 }
public enum GridOrientation { Horizontal, Vertical }

public class BeControl : RdBindableBase {
    public RdProperty<ControlVisibility> Visible { get; }
    public RdProperty<string> Tooltip { get; }

    public BeControl() {
        Visible = this.Child("visible", new RdProperty<ControlVisibility>(Serializers.ReadEnum<ControlVisibility>, Serializers.WriteEnum<ControlVisibility>, ControlVisibility.VISIBLE));
        Tooltip = this.Child("tooltip", ModelEx.StringProperty());
    }
}

public class BeLabel : BeControl {
    public RdProperty<string> Text { get; }
    public BeLabel() { Text = this.Child("text", ModelEx.StringProperty()); }
}

public class BeTextBox : BeControl {
    public RdProperty<string> Text { get; }
    /// <summary>The error of the text's validation; null while the text is valid.</summary>
    public RdProperty<string> ValidationError { get; }

    public BeTextBox() {
        Text = this.Child("text", ModelEx.StringProperty());
        ValidationError = this.Child("validationError", ModelEx.StringProperty());
    }
}

public class BeGridElement {
    public BeGridElement(BeControl content, BeSizingType size, BeAlignment alignment) {
        Content = content;
        Size = size;
        Alignment = alignment;
    }

    public BeControl Content { get; }
    public BeSizingType Size { get; }
    public BeAlignment Alignment { get; }
}

public class BeGrid : BeControl {
    public GridOrientation Orientation { get; set; } = GridOrientation.Horizontal;
    public List<BeGridElement> Items { get; } = new List<BeGridElement>();
}

/// <summary>The outcomes of the last runs, packed two bits a run.</summary>
public class RunTimeline : BeControl {
    public RdProperty<uint> Data { get; }
    public RunTimeline() { Data = this.Child("data", new RdProperty<uint>((ctx, reader) => (uint) reader.ReadLong(), (ctx, writer, value) => writer.Write((long) value), 0u)); }
}
}
