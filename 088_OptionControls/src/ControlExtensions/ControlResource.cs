/*
 * Lazily loads and caches a class-typed resource: Reference calls the subclass's Load on first use
 * and stores the result in the shared field, while GetCopy calls Load on every call for a fresh
 * instance. FromImage wraps an existing Image whose Load returns a clone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ControlExtensions {
   public abstract class ControlResource<T> where T: class {
      protected T resource;

      protected abstract T Load();

      public T Reference {
         get {
            // A null field, or a null result from Load, makes every later access call Load again.
            if (resource == null)
               resource = Load();
            return resource;
         }
      }
      public T GetCopy() {
         return Load();
      }

      protected ControlResource() {
         resource = null;
      }
      protected ControlResource(T resource) {
         this.resource = resource;
      }
   }
   public abstract class ControlImageResource : ControlResource<Image> {
      public static ControlImageResource FromImage (Image image) {
         if (image == null)
            throw new ArgumentNullException ("image");
         ControlImageResource resource = new FromImageResource (image);
         return resource;
      }
      protected ControlImageResource() : base() { }
      protected ControlImageResource(Image image) : base(image) { }
      private sealed class FromImageResource : ControlImageResource {
         protected override Image Load() {
            // FromImage rejects null and the constructor stores the image, so Reference returns it
            // here without recursing back into Load.
            return (Image) Reference.Clone();
         }
         public FromImageResource(Image image) : base(image) { }
      }
   }
}
