/*
 * Builds a page layout by hand: a header with logo, brand link, navigation links and a
 * LoginDisplay component, then the page's Body inside the header's content area, then fixed
 * features and footer sections. Static HTML fragments are kept as string constants and emitted as
 * raw markup frames. Elements that need child content are opened through OpenWithClass, which
 * pairs an element with its class attribute and leaves it open. Each element opened in
 * BuildRenderTree is closed later in reverse order, and the trailing comments name which element
 * each CloseElement ends.
 */
using System;
using Microsoft.AspNetCore.Components.Rendering;

namespace DradeVo.Shared
{
    public class FunctionalityLayout : Microsoft.AspNetCore.Components.LayoutComponentBase
    {
        /// <summary>
        /// Each markup constant is passed to AddMarkupContent and inserted into the output as raw
        /// HTML, not as encoded text. The embedded newline-and-space runs in these strings
        /// reproduce whitespace in the rendered page.
        /// </summary>
        private const string LogoMarkup =
            "<img class=\"img-fluid pr-3 aa-logo-img\" src=\"images/logo.png\" alt=\"logo\">";

        private const string BrandMarkup =
            "<a class=\"navbar-brand px-0 py-0\" href=\"#\">CyreTra Business Central</a>\n                    ";

        private const string HomeLinkMarkup =
            "<li class=\"nav-item\"><a class=\"nav-link\" href=\"#\">Home</a></li>\n                            ";

        private const string FeaturesLinkMarkup =
            "<li class=\"nav-item\"><a class=\"nav-link\" href=\"#features\">Features</a></li>\n                            ";

        private const string PricingLinkMarkup =
            "<li class=\"nav-item\"><a class=\"nav-link\" href=\"#pricing\">Pricing</a></li>\n                            ";

        /// <summary>
        /// The six feature columns each use col-lg-4 and col-md-6, so the Bootstrap grid shows
        /// three per row on large screens, two on medium and one on small. The string opens and
        /// closes its own wrapper divs, so it adds no open elements to the tree.
        /// </summary>
        private const string FeaturesMarkup =
            "<div class=\"page-content\"><div><div class=\"container\"><div class=\"aa-product-details section\" id=\"features\"><div class=\"row\">"
            + "<div class=\"col-lg-4 col-md-6 col-sm-12\"><div class=\"icon icon-danger\"><i class=\"fa fa-tags\" aria-hidden=\"true\"></i></div>\n                            <div class=\"description\"><div class=\"h4\">Showcase Your App</div>\n                                <p class=\"text-muted\">Showcase your app in style with this professional looking template.</p></div></div>\n                        "
            + "<div class=\"col-lg-4 col-md-6 col-sm-12\"><div class=\"icon icon-danger\"><i class=\"fa fa-cog\" aria-hidden=\"true\"></i></div>\n                            <div class=\"description\"><div class=\"h4\">Easy to Customize</div>\n                                <p class=\"text-muted\">Easily customize the text and replace the images to suit your own app.</p></div></div>\n                        "
            + "<div class=\"col-lg-4 col-md-6 col-sm-12\"><div class=\"icon icon-danger\"><i class=\"fa fa-paint-brush\" aria-hidden=\"true\"></i></div>\n                            <div class=\"description\"><div class=\"h4\">Unlimited Colors</div>\n                                <p class=\"text-muted\">Easily change the colors in CSS that can go well with your branding.</p></div></div>\n                        "
            + "<div class=\"col-lg-4 col-md-6 col-sm-12\"><div class=\"icon icon-danger\"><i class=\"fa fa-desktop\" aria-hidden=\"true\"></i></div>\n                            <div class=\"description\"><div class=\"h4\">Responsive, HTML5, CSS3</div>\n                                <p class=\"text-muted\">Our template is 100% responsive and built with modern standards.</p></div></div>\n                        "
            + "<div class=\"col-lg-4 col-md-6 col-sm-12\"><div class=\"icon icon-danger\"><i class=\"fa fa-file-text\" aria-hidden=\"true\"></i></div>\n                            <div class=\"description\"><div class=\"h4\">Designed to Convert</div>\n                                <p class=\"text-muted\">Designed to engage your user and increase your conversion.</p></div></div>\n                        "
            + "<div class=\"col-lg-4 col-md-6 col-sm-12\"><div class=\"icon icon-danger\"><i class=\"fa fa-life-ring\" aria-hidden=\"true\"></i></div>\n                            <div class=\"description\"><div class=\"h4\">With no Boundaries</div>\n                                <p class=\"text-muted\">Use Bootstrap and PaperKit to add additional components.</p></div></div>"
            + "</div></div></div>\n            <div class=\"container\"><hr></div></div></div>\n    ";

        /// <summary>
        /// Closes every element it opens, so the page div stays the only open element when this is
        /// emitted.
        /// </summary>
        private const string FooterMarkup =
            "<footer class=\"footer-black aa-footer\"><div class=\"container py-5\"><div class=\"row text-center\"><div class=\"col-md-12\">"
            + "<a class=\"btn btn-link btn-neutral\" href=\"#\"><i class=\"fa fa-facebook fa-2x\" aria-hidden=\"true\"></i></a>"
            + "<a class=\"btn btn-link btn-neutral\" href=\"#\"><i class=\"fa fa-twitter fa-2x\" aria-hidden=\"true\"></i></a>"
            + "<a class=\"btn btn-link btn-neutral\" href=\"#\"><i class=\"fa fa-google-plus fa-2x\" aria-hidden=\"true\"></i></a>"
            + "<a class=\"btn btn-link btn-neutral\" href=\"#\"><i class=\"fa fa-instagram fa-2x\" aria-hidden=\"true\"></i></a></div>\n"
            + "                <div class=\"col-md-12\"><p class=\"mt-3\">Copyright &copy; CyreTra. All rights reserved.</p></div></div></div></footer>";

        /// <summary>
        /// OpenWithClass uses two sequence numbers, one for the element and the next for its class
        /// attribute. For example, the call with 3 uses 3 and 4, so the next frame starts at 5.
        /// Each call site keeps a fixed sequence number, and Blazor's diffing matches frames
        /// between renders by these numbers, so renumbering changes how updates are applied.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            OpenWithClass(builder, 0, "div", "page");

            builder.OpenElement(2, "header");
            OpenWithClass(builder, 3, "div", "aa-header");
            OpenWithClass(builder, 5, "nav", "navbar navbar-expand-md navbar-transparent");
            OpenWithClass(builder, 7, "div", "container");
            builder.AddMarkupContent(9, LogoMarkup);
            builder.AddMarkupContent(10, BrandMarkup);
            OpenWithClass(builder, 11, "div", "collapse navbar-collapse");
            OpenWithClass(builder, 13, "ul", "navbar-nav ml-auto");
            builder.AddMarkupContent(15, HomeLinkMarkup);
            builder.AddMarkupContent(16, FeaturesLinkMarkup);
            builder.AddMarkupContent(17, PricingLinkMarkup);
            // The component is opened and closed at once with no parameters. It renders as the
            // last entry inside the navigation list, after the three link items.
            builder.OpenComponent<LoginDisplay>(18);
            builder.CloseComponent();
            builder.CloseElement(); // ul
            builder.CloseElement(); // collapse
            builder.CloseElement(); // container
            // Closing the nav here leaves header and aa-header open, so the content container that
            // follows is a sibling of the nav, not inside it.
            builder.CloseElement(); // nav
            // Whitespace markup keeps the rendered spacing between the nav and the header content.
            builder.AddMarkupContent(19, "\n            ");

            OpenWithClass(builder, 20, "div", "container aa-header-content text-left text-white");
            OpenWithClass(builder, 22, "div", "row");
            OpenWithClass(builder, 24, "div", "col-12");
            // Body is the content of the page that uses this layout. It is placed in the header's
            // col-12 column, so page content appears inside the header and above the features
            // section.
            builder.AddContent(26, Body);
            builder.CloseElement(); // col-12
            builder.CloseElement(); // row
            builder.CloseElement(); // header content
            builder.CloseElement(); // aa-header
            builder.CloseElement(); // header

            // Sits after the header is closed, so this whitespace and the two sections that follow
            // are children of the page div.
            builder.AddMarkupContent(27, "\n    ");
            builder.AddMarkupContent(28, FeaturesMarkup);
            builder.AddMarkupContent(29, FooterMarkup);

            builder.CloseElement(); // page
        }

        /// <summary>
        /// Opens the element and adds only its class attribute. The caller must add any content and
        /// make the matching CloseElement call.
        /// </summary>
        private static void OpenWithClass(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
        {
            builder.OpenElement(sequence, elementName);
            builder.AddAttribute(sequence + 1, "class", cssClass);
        }
    }
}
