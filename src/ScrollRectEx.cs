using UnityEngine.UI;

// Story list scroll nested in the lobby pages; only its enabled flag is used, so it adds nothing to ScrollRect.
public class ScrollRectEx : ScrollRect
{
}
