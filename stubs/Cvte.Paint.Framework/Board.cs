// Stand-in for the ink engine's board (Cvte.Paint.Framework), which no registry serves. It is a plain
// WPF control that holds the board's state so that the programs run; it draws no ink.
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Cvte.Paint.Framework
{
    /// <summary>
    /// A board with one slide, laid out at the slide's fixed size.
    /// </summary>
    public class Board : Grid
    {
        private readonly Dictionary<Type, object> _settings = new Dictionary<Type, object>();

        public Board()
        {
            Children.Add(CurrentSlide);
        }

        public Slide CurrentSlide { get; } = new Slide { Width = 1920, Height = 1080 };

        public Mode? Mode { get; set; }

        public BoardController Controller { get; } = new BoardController();

        public double ContentScaleX => 1;

        public double ContentScaleY => 1;

        public T GetSettings<T>() where T : new()
        {
            if (!_settings.TryGetValue(typeof(T), out object? settings))
            {
                settings = new T();
                _settings[typeof(T)] = settings;
            }

            return (T)settings;
        }
    }

    public class BoardController
    {
        /// <summary>
        /// The stand-in engine reads no input, so the source is not kept.
        /// </summary>
        public void AddDataSource(IModeInputSource dataSource)
        {
        }
    }

    public class Slide : Canvas
    {
    }

    public class Element
    {
    }

    public class Mode
    {
    }

    public static class BoardFilterProvider
    {
        /// <summary>
        /// The stand-in board applies no filters, so there is none to remove.
        /// </summary>
        public static void RemoveFilter<T>(Board board)
        {
        }
    }
}
