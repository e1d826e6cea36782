/*
 * Styles each list cell of the store dialog by field type, choosing its background drawable and
 * margins. Keyword rows are drawn as stacked pieces of one box. A keyword entry cell sets two
 * static counters, and each keyword cell fetched after it advances them to pick a top, center or
 * bottom piece, so the pieces depend on cells being fetched in list order. Each item also keeps
 * its latest native cell so that its IsCorrect handler can recolor it.
 */
using System;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Android.Content;
using Xamarin.Forms;
using Orientation = Android.Widget.Orientation;
using GenericConnector.Droid.Library;
using GenericConnector.StoreDialogInfo.Model;
using GenericConnector.StoreDialogInfo.ViewModel;
using GenericConnector.Droid.Services;
using Android.Content.Res;
using XColor = Xamarin.Forms.Color;
using Color = Android.Graphics.Color;
using AColor = Android.Graphics.Color;
using TextAlignment = Android.Views.TextAlignment;
using AScale = Android.Widget.ImageView.ScaleType;
using GenericConnector.ErrorHandling;
[assembly: Xamarin.Forms.ExportRenderer(typeof(GenericConnector.StoreDialogInfo.View.FieldViewCell), typeof(GenericConnector.Droid.Renders.FieldViewCellRenderer))]

namespace GenericConnector.Droid.Renders
{
  public class FieldViewCellRenderer : ViewCellRenderer
  {
    /// <summary>
    /// Shared by every renderer instance: the keyword count of the last keyword entry cell, and how
    /// many keyword cells have followed it.
    /// </summary>
    private static int keywordCount=0;
    private static int keywordIndex=0;

    protected override Android.Views.View GetCellCore( Cell item, Android.Views.View convertView, ViewGroup parent, Context context)
    {
      Android.Views.View nativeCell = null;

      // If the binding context is not a StoreDialogListItem, vm is null and the field checks below
      // throw.
      var vm = item.BindingContext as StoreDialogListItem;


      if (vm.Field.GetType() == typeof(StoreDialogKeywordEntryField))
      {
        nativeCell = base.GetCellCore(item, convertView, parent, context);
      }
      else
      {
        // Other field types pass no convert view, so a new native cell is built on every fetch
        // rather than reused.
        nativeCell = base.GetCellCore(item, null, parent, context);
      }

      var lp = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent );

      if(vm.Field.GetType()!=typeof(StoreDialogKeywordField))
      {
        // Non-keyword cells get a 15 px top gap; keyword cells get none, so their pieces join.
        lp.SetMargins(0,15,0,0);
        nativeCell.LayoutParameters = lp;

        if (!vm.IsCorrect)
        {
            nativeCell.SetBackgroundResource(Resource.Drawable.FieldErrorContainer);
        } 
        else if (vm.Field.IsReadOnly)
        {
            nativeCell.SetBackgroundResource(Resource.Drawable.FieldReadOnlyContainer);
        }
        else
        {
            nativeCell.SetBackgroundResource(Resource.Drawable.FieldContainer);
        }

        if (vm.Field.GetType() == typeof(StoreDialogKeywordEntryField))
        {
          keywordCount = (vm.Field as StoreDialogKeywordEntryField).Keywords.Count;
          keywordIndex = 0;
        }

      }
      else
      {
        lp.SetMargins( 0, 0, 0, 0);
        nativeCell.LayoutParameters = lp;
        keywordIndex++;

        // For three keywords, the cells get index 1 top, 2 center and 3 bottom. With a single
        // keyword, the index 1 equals the count, so that cell gets the full container.
        if (keywordIndex == keywordCount)
        {
          if (keywordCount == 1)
          {
            if (vm.Field.IsReadOnly)
            {
                nativeCell.SetBackgroundResource(Resource.Drawable.FieldReadOnlyContainer);
            }
            else
            {
                nativeCell.SetBackgroundResource(Resource.Drawable.FieldContainer);
            }
          }
          else if (vm.Field.IsReadOnly)
          {
              nativeCell.SetBackgroundResource(Resource.Drawable.KeywordFieldReadOnlyBottom);
          }
          else
          {
              nativeCell.SetBackgroundResource(Resource.Drawable.KeywordFieldBottom);
          }
        }
        else if (keywordIndex == 1)
        {
          if (vm.Field.IsReadOnly)
          {
              nativeCell.SetBackgroundResource(Resource.Drawable.KeywordFieldReadOnlyTop);
          }
          else
          {
              nativeCell.SetBackgroundResource(Resource.Drawable.KeywordFieldTop);
          }
        }
        else
        {
          if (vm.Field.IsReadOnly)
          {
              nativeCell.SetBackgroundResource(Resource.Drawable.KeywordFieldReadOnlyCenter);
          }
          else
          {
              nativeCell.SetBackgroundResource(Resource.Drawable.KeywordFieldCenter);
          }
        }

      }

      bool firstFetch = vm.Cell == null;
      // The cell is replaced on every fetch, so the handler recolors the view currently showing
      // the item.
      vm.Cell= nativeCell;

      // The handler is added on the item's first fetch only, as it reads the item's current cell; it
      // swaps only between error and normal backgrounds, not the read-only or keyword pieces.
      if (firstFetch) vm.PropertyChanged += ( sender, e ) => {
        if(e.PropertyName.Equals("IsCorrect"))
        {
          var model = sender as StoreDialogListItem;
          if(model.Cell!=null)
          {
            var cell = model.Cell as Android.Views.View;
            if (!model.IsCorrect)
            {
              cell.SetBackgroundResource(Resource.Drawable.FieldErrorContainer);
              return;
            }
            else
            {
              cell.SetBackgroundResource(Resource.Drawable.FieldContainer);
            } 
          }
        }
      };


      return nativeCell;
    }

    public FieldViewCellRenderer()
    {
    }
  }
}
