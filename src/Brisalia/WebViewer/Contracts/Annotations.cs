/*
 * Annotation data for the viewer. A base Annotation holds an id, a page and a type string, and
 * each subclass sets that string in its constructor so the kind travels with the data. Ink-style
 * marks keep a point path, text highlights keep rectangles, and notes and text boxes keep a
 * position. AnnotatedBy is laid out for MessagePack by integer key.
 */
using System;
using System.Collections.Generic;
using MessagePack;

namespace Brisalia.WebViewer.Contracts
{
    [MessagePackObject]
    public class AnnotatedBy
    {
        [Key(0)]
        public string ExternalReaderKey { get; set; }
        [Key(1)]
        public string UserName { get; set; }
    }
    public class Annotation {
        /// <summary>
        /// Nullable, so an annotation with no id yet is distinct from one whose id is Guid.Empty.
        /// </summary>
        public Guid? id;
        public int page;
        public string type;
        public double? pageHeight;
    }
    public class InkAnnotation : Annotation {
        public InkAnnotation() {
            type = "internal";
        }
        public string color;
        public int lineWidth;
        public IEnumerable<Point> path;
    }
    public class FreeHighlightAnnotation : InkAnnotation
    {
        /// <summary>
        /// The base constructor runs first, so a FreeHighlightAnnotation is first given type
        /// "internal" and then has it overwritten with "freehighlight"; only a plain InkAnnotation
        /// keeps "internal".
        /// </summary>
        public FreeHighlightAnnotation() {
            type = "freehighlight";
        }
    }
    public class PenAnnotation : InkAnnotation {
        public PenAnnotation() {
            type = "pen";
        }
    }
    public class TextHighlightAnnotation : Annotation {
        public TextHighlightAnnotation() {
            type = "texthighlight";
        }

        public string color;
        public IEnumerable<Rectangle> rectangles;
    }
    public class NoteAnnotation : Annotation {
        public NoteAnnotation() {
            type = "note";
        }
        public Point position;
        public string text;
    }
    public class TextAnnotation : Annotation {
        public TextAnnotation() {
            type = "text";
        }
        public Point position;
        public string text;
        public double fontSize;
        public double width;
        public double height;
        public int rotation;
    }
    public class RotationAnnotation : Annotation {
        public RotationAnnotation() {
            type = "rotation";
        }
        public double angle;
    }
    public class Point {
        public double x;
        public double y;
    }
    public class Rectangle {
        public double h;
        public double w;
        public double x;
        public double y;
    }
}
