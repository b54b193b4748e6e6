/*
 * Base page that holds the target being shown and, optionally, a deleted target.
 */
namespace JaldaLin
{
	public class BaseTargetPage : SelmerelPage
	{
		protected readonly ITarget _target;

		public ITarget DeletedTarget { get; set; }

		protected BaseTargetPage(ITarget target, bool scrollable) : base(scrollable)
		{
			_target = target;
		}

		protected bool IsFlow
		{
			// A SetSize above 1 counts as a flow.
			get { return _target.SetSize > 1; }
		}

	}
}
