using System.Windows.Media;

namespace WorkParamConfigToolWPF.ViewModel;

/// <summary>
/// The image shown beside a parameter value: a work type's or the material default's.
/// </summary>
public abstract class ParameterImage
{
}

/// <summary>
/// Icon and tint shown for a work type next to its parameter value.
/// </summary>
public class WorkTypeImageViewModel : ParameterImage
{
    public WorkTypeImageViewModel(ImageSource icon, Brush iconBrush)
    {
        Icon = icon;
        IconBrush = iconBrush;
    }

    public ImageSource Icon { get; private set; }
    public Brush IconBrush { get; private set; }
}

/// <summary>
/// Image shown for the material default row.
/// </summary>
public class MaterialDefaultImageViewModel : ParameterImage
{
    public MaterialDefaultImageViewModel(ImageSource image)
    {
        Image = image;
    }

    public ImageSource Image { get; private set; }
}
