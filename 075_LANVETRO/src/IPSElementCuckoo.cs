namespace LANVETRO {
    using System;
    using System.Windows;

    /// <summary>
    /// An interface for stealing elements from the WPF element visual hierarchy.
    /// </summary>
    public interface IPSElementCuckoo {
        /// <summary>
        /// Applies a predicate to remove elements from the visual hierarchy.
        /// </summary>
        /// <param name="predicate">Function to test each element for a condition.</param>
        /// <returns>Array (FrameworkElement[]) of elements removed.</returns>
        FrameworkElement[] StealElements(Predicate<FrameworkElement> predicate);
    }
}
